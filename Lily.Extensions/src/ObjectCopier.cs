/*
 * Deep-copies an object graph by binary-serializing it into memory and reading it back, so every
 * object reached must be serializable.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Lily.Extensions
{
    public static class ObjectCopier
    {
        public static T DeepClone<T>(T source)
        {
            if (ReferenceEquals(source, null))
                return default(T);

            IFormatter formatter = new BinaryFormatter(null, new StreamingContext(StreamingContextStates.Clone));

            using (var ms = new MemoryStream()) {
                formatter.Serialize(ms, source);
                // Rewinds so deserialization reads from the start of the bytes just written.
                ms.Seek(0, SeekOrigin.Begin);
                return (T)formatter.Deserialize(ms);
            }
        }
    }
}
