// Stand-in for the BoardUtilities namespace of the product's other assemblies, which are not here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using BoardCapsuleManager;
using BoardSharedStructures;
using Procedures;

namespace BoardUtilities
{
    [Serializable]
    public class GenericSerializableHashtable<TKey, TValue> : Dictionary<TKey, TValue>, IServerActionResponse
    {
        public GenericSerializableHashtable()
        {
        }
        protected GenericSerializableHashtable(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        public GenericSerializableHashtable<TKey, TValue> Clone()
        {
            GenericSerializableHashtable<TKey, TValue> copy = new GenericSerializableHashtable<TKey, TValue>();
            foreach (KeyValuePair<TKey, TValue> pair in this)
            {
                copy.Add(pair.Key, pair.Value);
            }
            return copy;
        }
        public TKey GetKey(TValue value)
        {
            // The first key holding the value; the default key (Guid.Empty, null) when none does.
            foreach (KeyValuePair<TKey, TValue> pair in this)
            {
                if (EqualityComparer<TValue>.Default.Equals(pair.Value, value))
                {
                    return pair.Key;
                }
            }
            return default(TKey);
        }
    }

    [Serializable]
    public class GenericSerializableHashtableFast<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public GenericSerializableHashtableFast()
        {
        }
        protected GenericSerializableHashtableFast(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class TypedPair<TFirst, TSecond>
    {
        public TypedPair(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }
        public TFirst First { get; set; }
        public TSecond Second { get; set; }
    }

    public enum PageSize
    {
        None
    }

    public enum DataReadProtocolType
    {
        Ascii,
        SAP,
        BoardConnector,
        ODBC,
        DT,
        ROLAP
    }

    public static class BoardDiagnostic
    {
        public static void TraceEnter([CallerMemberName] string name = "")
        {
            System.Diagnostics.Trace.WriteLine("Enter " + name);
        }
        public static void TraceExit([CallerMemberName] string name = "")
        {
            System.Diagnostics.Trace.WriteLine("Exit " + name);
        }
        public static void TraceDataDictionaryUpdate(string dbName, DataDictionary dd)
        {
            System.Diagnostics.Trace.WriteLine("Data dictionary of " + dbName + " updated to version " + dd.CacheVersion);
        }
    }

    public static class ExceptionManagement
    {
        public static Exception PackServerException(this Exception exception)
        {
            return PackServerException(exception, null);
        }
        public static Exception PackServerException(this Exception exception, string message)
        {
            // A client exception is already in the shape callers handle; anything else is wrapped.
            if (exception is BoardClientException && message == null)
            {
                return exception;
            }
            return new BoardClientException(message ?? exception.Message, exception);
        }
    }

    public static class SerializationExtensions
    {
        public static byte[] SerializeToBytes(this object obj)
        {
            if (obj == null)
            {
                return null;
            }
            using (MemoryStream stream = new MemoryStream())
            {
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream, obj);
                return stream.ToArray();
            }
        }
        public static object DeserializeFromBytes(this byte[] bytes)
        {
            if (bytes == null)
            {
                return null;
            }
            using (MemoryStream stream = new MemoryStream(bytes))
            {
                return new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(stream);
            }
        }
    }

    public static class StreamExtensions
    {
        public static MemoryStream ToMemoryStream(this Stream stream)
        {
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            copy.Position = 0;
            return copy;
        }
    }

    public static class SerializationHelper
    {
        /// <summary>
        /// The folder of the client's media cache, under the temp folder.
        /// </summary>
        private static readonly string MediaCache = Path.Combine(Path.GetTempPath(), "MediaCache");

        /// <summary>
        /// The capsule the whole stream holds, whatever its position; null for an empty stream.
        /// </summary>
        public static BoardCapsuleManager.Capsule DeserializeCapsuleFromStream(MemoryStream stream)
        {
            return stream.Length == 0 ? null : (BoardCapsuleManager.Capsule)stream.ToArray().DeserializeFromBytes();
        }
        public static Stream SerializeCapsuleToStream(BoardCapsuleManager.Capsule capsule)
        {
            return new MemoryStream(capsule.SerializeToBytes());
        }

        /// <summary>
        /// The file's name and bytes, serialized.
        /// </summary>
        public static Stream SerializeMediaFileToStream(string filePath)
        {
            return new MemoryStream(new TypedPair<string, byte[]>(Path.GetFileName(filePath), File.ReadAllBytes(filePath)).SerializeToBytes());
        }

        /// <summary>
        /// Writes the media file into the media cache as its guid with the file's extension; an
        /// empty stream (no such media) writes nothing.
        /// </summary>
        public static void DeserializeMediaFileFromStream(Stream stream, Guid guid)
        {
            byte[] bytes = stream.ToMemoryStream().ToArray();
            if (bytes.Length > 0)
            {
                TypedPair<string, byte[]> media = (TypedPair<string, byte[]>)bytes.DeserializeFromBytes();
                Directory.CreateDirectory(MediaCache);
                File.WriteAllBytes(Path.Combine(MediaCache, guid + Path.GetExtension(media.First)), media.Second);
            }
        }
        /// <summary>
        /// Reads a procedure saved as XML (XmlSerializer of Procedure).
        /// </summary>
        public static Procedures.Procedure DeserializeProcedureFromString(string procedure)
        {
            using (StringReader reader = new StringReader(procedure))
            {
                return (Procedures.Procedure)new System.Xml.Serialization.XmlSerializer(typeof(Procedures.Procedure)).Deserialize(reader);
            }
        }
    }

    public static class Cloner
    {
        public static T Clone<T>(T source)
        {
            return (T)source.SerializeToBytes().DeserializeFromBytes();
        }
    }

    public class BoardBackgroundWorker<TArgument, TResult>
    {
        public event EventHandler<BoardDoWorkEventArgs<TArgument, TResult>> DoWork;
        public event EventHandler<BoardRunWorkerCompletedEventArgs<TResult>> RunWorkerCompleted;
        public event EventHandler<BoardRunWorkerFailedEventArgs> RunWorkerFailed;
        public void RunWorkerAsync(TArgument argument)
        {
            // DoWork runs on a pool thread; with no WPF dispatcher here, the completion events are raised
            // on that thread right after it.
            System.Threading.ThreadPool.QueueUserWorkItem(state =>
            {
                BoardDoWorkEventArgs<TArgument, TResult> work = new BoardDoWorkEventArgs<TArgument, TResult> { Argument = argument };
                try
                {
                    DoWork?.Invoke(this, work);
                }
                catch (Exception e)
                {
                    RunWorkerFailed?.Invoke(this, new BoardRunWorkerFailedEventArgs { Error = e });
                    return;
                }
                RunWorkerCompleted?.Invoke(this, new BoardRunWorkerCompletedEventArgs<TResult> { Result = work.Result });
            });
        }
    }

    public class BoardDoWorkEventArgs<TArgument, TResult> : EventArgs
    {
        public TArgument Argument { get; set; }
        public TResult Result { get; set; }
    }

    public class BoardRunWorkerCompletedEventArgs<TResult> : EventArgs
    {
        public TResult Result { get; set; }
    }

    public class BoardRunWorkerFailedEventArgs : EventArgs
    {
        public Exception Error { get; set; }
    }
}
