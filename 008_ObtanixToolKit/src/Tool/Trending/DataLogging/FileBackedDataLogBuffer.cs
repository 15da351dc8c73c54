using System;
using System.IO;
using Obtanix.DataAccess;
using Obtanix.Internal.Utility;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;

namespace Obtanix.ToolKit.Tool.Trending.DataLogging
{
    /// <summary>
    /// Keeps the samples in memory as well as in files: each new sample is appended to the
    /// recovery file at once, and on Stop or Dispose the recovery records move to the end of the
    /// main file. A recovery file that still holds records when a log is opened means the log was
    /// not closed (the program ended while logging), and the file must be recovered first.
    /// Records: kind (1 start time, 2 sample), time ticks, and for a sample the device name,
    /// parameter name and value text.
    /// </summary>
    public class FileBackedDataLogBuffer : InMemoryDataLogBuffer
    {
        const byte StartRecord = 1;
        const byte SampleRecord = 2;

        readonly FormattedStream _file;
        readonly FormattedStream _recoveryFile;
        readonly Action<Exception> _storageFailure;

        FileBackedDataLogBuffer(FormattedStream file, FormattedStream recoveryFile, Action<Exception> storageFailure) : base(storageFailure)
        {
            _file = file;
            _recoveryFile = recoveryFile;
            _storageFailure = storageFailure;
        }

        /// <summary>A new, empty log in the given (new) files.</summary>
        public static FileBackedDataLogBuffer Create(FormattedStream file, FormattedStream recoveryFile, Action<Exception> storageFailure)
        {
            return new FileBackedDataLogBuffer(file, recoveryFile, storageFailure);
        }

        /// <summary>
        /// Reads an existing log back; throws PartialDataLogFileException when the recovery file
        /// holds records.
        /// </summary>
        public static FileBackedDataLogBuffer Open(FormattedStream file, FormattedStream recoveryFile, Action<Exception> storageFailure)
        {
            if (recoveryFile.Stream.Length > FormattedStream.HeaderSize)
                throw new PartialDataLogFileException("The data log was not closed; its recovery file holds samples.");
            var buffer = new FileBackedDataLogBuffer(file, recoveryFile, storageFailure);
            file.Stream.Position = FormattedStream.HeaderSize;
            var reader = new BinaryReader(file.Stream);
            while (file.Stream.Position < file.Stream.Length)
            {
                byte kind = reader.ReadByte();
                var time = new DateTime(reader.ReadInt64());
                if (kind == StartRecord)
                {
                    buffer.RestoreStartTime(time);
                    continue;
                }
                string deviceName = reader.ReadString();
                var name = new ToolParameterName(deviceName.Length == 0 ? null : new DeviceName(deviceName), new ParameterName(reader.ReadString()));
                buffer.Store(name, new ParameterValueSample(time, new TextValue(reader.ReadString())));
            }
            return buffer;
        }

        /// <summary>
        /// Moves the records of the recovery file to the end of the main file and empties the
        /// recovery file.
        /// </summary>
        public static void RecoverPartialFile(FormattedStream file, FormattedStream recoveryFile)
        {
            recoveryFile.Stream.Position = FormattedStream.HeaderSize;
            file.Stream.Seek(0, SeekOrigin.End);
            recoveryFile.Stream.CopyTo(file.Stream);
            file.Stream.Flush();
            recoveryFile.Stream.SetLength(FormattedStream.HeaderSize);
            recoveryFile.Stream.Flush();
        }

        protected override void StartTimeSet(DateTime originalStartTime)
        {
            WriteRecord(writer =>
            {
                writer.Write(StartRecord);
                writer.Write(originalStartTime.Ticks);
            });
        }

        protected override void SampleStored(ToolParameterName name, ParameterValueSample sample)
        {
            WriteRecord(writer =>
            {
                writer.Write(SampleRecord);
                writer.Write(sample.Time.Ticks);
                writer.Write(name.DeviceName == null ? string.Empty : name.DeviceName.ToString());
                writer.Write(name.ParameterName.EscapedName);
                writer.Write(sample.Value.AsString());
            });
        }

        void WriteRecord(Action<BinaryWriter> write)
        {
            lock (_recoveryFile)
            {
                _recoveryFile.Stream.Seek(0, SeekOrigin.End);
                var writer = new BinaryWriter(_recoveryFile.Stream);
                write(writer);
                writer.Flush();
            }
        }

        public override void Stop()
        {
            base.Stop();
            Commit();
        }

        public override void Dispose()
        {
            base.Dispose();
            Commit();
            _file.Close();
            _recoveryFile.Close();
        }

        void Commit()
        {
            try
            {
                lock (_recoveryFile)
                    RecoverPartialFile(_file, _recoveryFile);
            }
            catch (Exception e)
            {
                HasStorageFailure = true;
                _storageFailure(e);
            }
        }
    }
}
