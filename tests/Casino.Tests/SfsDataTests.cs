/*
 * Checks the SmartFox data object that carries server messages: a missing key reads as its type's
 * default, and typed values, including a string array and a nested object array, survive a round
 * trip through Sfs2X.Wire.
 */
using Sfs2X.Entities.Data;
using Xunit;

namespace Casino.Tests
{
    public class SfsDataTests
    {
        [Fact]
        public void AMissingKeyGivesTheTypesDefault()
        {
            ISFSObject obj = SFSObject.NewInstance();
            Assert.False(obj.GetBool("status"));
            Assert.Equal(0, obj.GetInt("count"));
            Assert.Equal(0d, obj.GetDouble("cash"));
            Assert.Null(obj.GetUtfString("message"));
            Assert.Null(obj.GetSFSArray("list"));
            // Reading the keys above did not add them to the object.
            Assert.False(obj.ContainsKey("status"));
        }

        [Fact]
        public void ValuesKeepTheirTypesAcrossTheWire()
        {
            ISFSObject obj = SFSObject.NewInstance();
            obj.PutInt("n", 3);
            obj.PutDouble("cash", 1.5);
            obj.PutUtfStringArray("names", new[] { "a", "b" });
            ISFSArray rows = new SFSArray();
            ISFSObject row = SFSObject.NewInstance();
            row.PutBool("ok", true);
            rows.AddSFSObject(row);
            obj.PutSFSArray("rows", rows);

            // Encodes, renders as a line, parses and decodes, so every step of the text path is
            // exercised in one pass.
            ISFSObject back = Sfs2X.Wire.Decode(Sfs2X.Wire.Parse(Sfs2X.Wire.Line(Sfs2X.Wire.Encode(obj))));
            Assert.Equal(3, back.GetInt("n"));
            Assert.Equal(1.5, back.GetDouble("cash"));
            Assert.Equal(new[] { "a", "b" }, back.GetUtfStringArray("names"));
            Assert.True(back.GetSFSArray("rows").GetSFSObject(0).GetBool("ok"));
        }
    }
}
