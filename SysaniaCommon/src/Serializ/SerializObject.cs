using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace SysaniaCommon.Serializ
{
    /// <summary>
    /// Saves and loads [Serializable] object graphs (cycles and dictionaries included) with BinaryFormatter.
    /// The executable must set EnableUnsafeBinaryFormatterSerialization.
    /// </summary>
    public class SerializObject
    {
        /// <summary>
        /// True when the file was written.
        /// </summary>
        public bool Serialize(string path, object obj)
        {
            try
            {
                using (FileStream stream = File.Create(path))
                {
                    new BinaryFormatter().Serialize(stream, obj);
                }
                return true;
            }
            catch (Exception ee) when (ee is IOException || ee is SerializationException || ee is UnauthorizedAccessException || ee is NotSupportedException)
            {
                Logger.Exception("保存文件失败", ee);
                return false;
            }
        }

        /// <summary>
        /// The object read from the file, or default when the file is missing or unreadable.
        /// </summary>
        public T DeSerialize<T>(string path)
        {
            try
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    return (T)new BinaryFormatter().Deserialize(stream);
                }
            }
            catch (Exception ee) when (ee is IOException || ee is SerializationException || ee is UnauthorizedAccessException || ee is InvalidCastException || ee is NotSupportedException)
            {
                Logger.Exception("读取文件失败", ee);
                return default(T);
            }
        }
    }
}
