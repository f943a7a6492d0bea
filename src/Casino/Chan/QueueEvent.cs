using Sfs2X.Entities.Data;

namespace Casino.Chan
{
    // Lệnh server gửi, chờ xử lý lần lượt
    public class QueueEvent
    {
        public string Command;
        public SFSObject Params;

        public QueueEvent(string command, SFSObject pars)
        {
            Command = command;
            Params = pars;
        }
    }
}
