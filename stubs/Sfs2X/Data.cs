// Stand-in for the SmartFox 2X client API: SFSObject / SFSArray, values kept with their SFS type.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sfs2X.Entities.Data
{
    public enum SFSDataType { NULL, BOOL, INT, LONG, FLOAT, DOUBLE, UTF_STRING, BOOL_ARRAY, INT_ARRAY, LONG_ARRAY, FLOAT_ARRAY, DOUBLE_ARRAY, UTF_STRING_ARRAY, SFS_ARRAY, SFS_OBJECT }

    public class SFSDataWrapper
    {
        public SFSDataType Type;
        public object Data;
        public SFSDataWrapper(SFSDataType type, object data) { Type = type; Data = data; }

        static bool IsNumType(Type t) => t == typeof(int) || t == typeof(long) || t == typeof(float) || t == typeof(double);
        static object Num(object v, Type t) => Convert.ChangeType((v is double || v is float) && (t == typeof(int) || t == typeof(long)) ? Math.Truncate(Convert.ToDouble(v)) : v, t);

        // Numbers (and arrays of numbers) are converted to the type asked for, an empty array or SFSArray to an empty one
        // of the type asked for; anything else of another type gives the default.
        public static T As<T>(object v)
        {
            if (v is T t) return t;
            if (v == null) return default(T);
            if ((v is Array e0 && e0.Length == 0) || (v is ISFSArray s0 && s0.Size() == 0))
            {
                if (typeof(T).IsArray) return (T)(object)Array.CreateInstance(typeof(T).GetElementType(), 0);
                if (typeof(T) == typeof(ISFSArray)) return (T)(object)new SFSArray();
            }
            if (IsNumType(v.GetType()) && IsNumType(typeof(T))) return (T)Num(v, typeof(T));
            if (v is Array a && typeof(T).IsArray && IsNumType(typeof(T).GetElementType()) && IsNumType(v.GetType().GetElementType()))
            {
                Type e = typeof(T).GetElementType();
                Array r = Array.CreateInstance(e, a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Num(a.GetValue(i), e), i);
                return (T)(object)r;
            }
            return default(T);
        }
    }

    public interface ISFSObject
    {
        bool ContainsKey(string key);
        bool IsNull(string key);
        string[] GetKeys();
        int Size();
        SFSDataWrapper GetData(string key);
        void Put(string key, SFSDataWrapper value);
        bool GetBool(string key);
        int GetInt(string key);
        long GetLong(string key);
        float GetFloat(string key);
        double GetDouble(string key);
        string GetUtfString(string key);
        bool[] GetBoolArray(string key);
        int[] GetIntArray(string key);
        long[] GetLongArray(string key);
        float[] GetFloatArray(string key);
        double[] GetDoubleArray(string key);
        string[] GetUtfStringArray(string key);
        ISFSArray GetSFSArray(string key);
        ISFSObject GetSFSObject(string key);
        void PutBool(string key, bool v);
        void PutInt(string key, int v);
        void PutLong(string key, long v);
        void PutFloat(string key, float v);
        void PutDouble(string key, double v);
        void PutUtfString(string key, string v);
        void PutBoolArray(string key, bool[] v);
        void PutIntArray(string key, int[] v);
        void PutLongArray(string key, long[] v);
        void PutFloatArray(string key, float[] v);
        void PutDoubleArray(string key, double[] v);
        void PutUtfStringArray(string key, string[] v);
        void PutSFSArray(string key, ISFSArray v);
        void PutSFSObject(string key, ISFSObject v);
        string GetDump();
    }

    public class SFSObject : ISFSObject
    {
        readonly Dictionary<string, SFSDataWrapper> data = new Dictionary<string, SFSDataWrapper>();

        public static SFSObject NewInstance() => new SFSObject();

        public bool ContainsKey(string key) => data.ContainsKey(key);
        public bool IsNull(string key) => !data.TryGetValue(key, out var w) || w.Type == SFSDataType.NULL;
        public string[] GetKeys() => data.Keys.ToArray();
        public int Size() => data.Count;
        public SFSDataWrapper GetData(string key) => data.TryGetValue(key, out var w) ? w : null;
        public void Put(string key, SFSDataWrapper value) => data[key] = value;
        T Get<T>(string key) => data.TryGetValue(key, out var w) ? SFSDataWrapper.As<T>(w.Data) : default(T);
        void Set(string key, SFSDataType t, object v) => data[key] = v == null ? new SFSDataWrapper(SFSDataType.NULL, null) : new SFSDataWrapper(t, v);

        public bool GetBool(string key) => Get<bool>(key);
        public int GetInt(string key) => Get<int>(key);
        public long GetLong(string key) => Get<long>(key);
        public float GetFloat(string key) => Get<float>(key);
        public double GetDouble(string key) => Get<double>(key);
        public string GetUtfString(string key) => Get<string>(key);
        public bool[] GetBoolArray(string key) => Get<bool[]>(key);
        public int[] GetIntArray(string key) => Get<int[]>(key);
        public long[] GetLongArray(string key) => Get<long[]>(key);
        public float[] GetFloatArray(string key) => Get<float[]>(key);
        public double[] GetDoubleArray(string key) => Get<double[]>(key);
        public string[] GetUtfStringArray(string key) => Get<string[]>(key);
        public ISFSArray GetSFSArray(string key) => Get<ISFSArray>(key);
        public ISFSObject GetSFSObject(string key) => Get<ISFSObject>(key);

        public void PutBool(string key, bool v) => Set(key, SFSDataType.BOOL, v);
        public void PutInt(string key, int v) => Set(key, SFSDataType.INT, v);
        public void PutLong(string key, long v) => Set(key, SFSDataType.LONG, v);
        public void PutFloat(string key, float v) => Set(key, SFSDataType.FLOAT, v);
        public void PutDouble(string key, double v) => Set(key, SFSDataType.DOUBLE, v);
        public void PutUtfString(string key, string v) => Set(key, SFSDataType.UTF_STRING, v);
        public void PutBoolArray(string key, bool[] v) => Set(key, SFSDataType.BOOL_ARRAY, v);
        public void PutIntArray(string key, int[] v) => Set(key, SFSDataType.INT_ARRAY, v);
        public void PutLongArray(string key, long[] v) => Set(key, SFSDataType.LONG_ARRAY, v);
        public void PutFloatArray(string key, float[] v) => Set(key, SFSDataType.FLOAT_ARRAY, v);
        public void PutDoubleArray(string key, double[] v) => Set(key, SFSDataType.DOUBLE_ARRAY, v);
        public void PutUtfStringArray(string key, string[] v) => Set(key, SFSDataType.UTF_STRING_ARRAY, v);
        public void PutSFSArray(string key, ISFSArray v) => Set(key, SFSDataType.SFS_ARRAY, v);
        public void PutSFSObject(string key, ISFSObject v) => Set(key, SFSDataType.SFS_OBJECT, v);

        /// <summary>
        /// Gives the JSON text of the wire encoding here, whereas SmartFox's GetDump prints its own
        /// indented dump listing each value's type.
        /// </summary>
        public string GetDump() => Wire.Encode(this).ToJsonString();
    }

    public interface ISFSArray
    {
        int Count { get; }
        int Size();
        SFSDataWrapper GetWrappedElementAt(int index);
        object GetElementAt(int index);
        void Add(SFSDataWrapper value);
        void AddUtfString(string v);
        void AddSFSObject(ISFSObject v);
        ISFSObject GetSFSObject(int index);
        string GetDump();
    }

    public class SFSArray : ISFSArray
    {
        readonly List<SFSDataWrapper> data = new List<SFSDataWrapper>();


        public int Count => data.Count;
        public int Size() => data.Count;
        public SFSDataWrapper GetWrappedElementAt(int index) => data[index];
        public object GetElementAt(int index) => data[index].Data;
        public void Add(SFSDataWrapper value) => data.Add(value);
        T Get<T>(int index) => SFSDataWrapper.As<T>(data[index].Data);
        void Set(SFSDataType t, object v) => data.Add(v == null ? new SFSDataWrapper(SFSDataType.NULL, null) : new SFSDataWrapper(t, v));

        public void AddUtfString(string v) => Set(SFSDataType.UTF_STRING, v);
        public void AddSFSObject(ISFSObject v) => Set(SFSDataType.SFS_OBJECT, v);
        public ISFSObject GetSFSObject(int index) => Get<ISFSObject>(index);

        public string GetDump() => Wire.EncodeArray(this).ToJsonString();
    }
}
