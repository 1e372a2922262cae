/*
 * Gives read access to a file of raw doubles through a memory-mapped view and a raw pointer. Open
 * opens or creates the file and, when reading a non-empty file, maps its whole current length.
 * Read then hands its callback a pointer into that mapping. Close and Read take a per-path lock
 * from a static dictionary, so reads and closes on the same path run one at a time across
 * instances. Dispose waits for any pending write task and then closes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Threading;
using System.Threading.Tasks;
using OBRAZO.CommUpdate;

namespace OBRAZO.Session
{
    // Mapped Memory !!
    class SessionValuesFromFile : IDisposable
    {
        public IDevice device;
        public int channel;
        public ulong start;
        public ulong end;

        private FileStream _fileh;
        private MemoryMappedFile _file;
        private MemoryMappedViewAccessor _accessor;
        private unsafe byte* _poke;
        private unsafe double* _pokeDouble;

        private string _pathAndFileName;
        private bool _openForReading;
        private bool _openForWriting;
        private Queue<byte[]> _writeQueue = new Queue<byte[]>();

        private Task? _writeTask;

        private ulong _length;


        ~SessionValuesFromFile()
        {
            Disposing(false);
        }
        public void Dispose()
        {
            Disposing();
        }

        private void Disposing(bool disposing = true)
        {
            _writeTask?.Wait();
            _writeTask = null;

            Close();
            if (disposing)
            {
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Holds one lock object per path, shared by all instances. Open adds the entry, and Lock
        /// and Unlock do nothing while no path is set.
        /// </summary>
        static ConcurrentDictionary<string, object> _locks = new ConcurrentDictionary<string, object>();

        private void Lock()
        {
            if (_pathAndFileName?.Length > 0)
            {
                Monitor.Enter(_locks[_pathAndFileName]);
            }
        }

        private void Unlock()
        {
            if (_pathAndFileName?.Length > 0)
            {
                Monitor.Exit(_locks[_pathAndFileName]);
            }
        }

        public unsafe void Open(string pathAndFileName, bool openForReading, bool openForWriting)
        {
            _locks.TryAdd(pathAndFileName, new object());

            _pathAndFileName = pathAndFileName;
            _openForWriting = openForWriting;
            _openForReading = openForReading;

            // OpenOrCreate with shared read and write lets other handles use the same file. The
            // stream position is left at the end.
            _fileh = File.Open(pathAndFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            _fileh.Seek(0, SeekOrigin.End);

            if (_openForReading)
            {
                // Length is read only once, here, so data appended later is not visible until the
                // file is opened again.
                _length = (ulong)_fileh.Length;

                if (_length > 0)
                {
                    // Capacity 0 maps the whole file at its current size. A zero-length file gets
                    // no mapping, so Read does nothing for it.
                    _file = MemoryMappedFile.CreateFromFile(_fileh, null, 0, MemoryMappedFileAccess.ReadWrite, System.IO.HandleInheritability.Inheritable, false);
                    _accessor = _file?.CreateViewAccessor();
                    // The acquired pointer stays valid until Close releases it. The double pointer
                    // treats the mapped bytes as consecutive samples.
                    _accessor.SafeMemoryMappedViewHandle.AcquirePointer(ref _poke);
                    _pokeDouble = (double*)_poke;
                }
            }
        }

        /// <summary>
        /// Reopens with the path and flags from the last Open call, and throws if no path was ever
        /// given.
        /// </summary>
        public void Open()
        {
            if (string.IsNullOrEmpty(_pathAndFileName))
            {
                throw new InvalidOperationException("Path and file name not set");
            }
            Open(_pathAndFileName, _openForReading, _openForWriting);
        }

        public bool IsOpen
        {
            get { return _file != null; }
        }

        public unsafe void Close()
        {
            try
            {
                Lock();
                if (_fileh != null)
                {
                    _fileh.Close();
                    _fileh = null;
                }

                if (_file != null)
                {
                    // The pointer is released before the accessor and file are disposed. The
                    // fields are then nulled so that IsOpen and Read see the closed state.
                    _accessor.SafeMemoryMappedViewHandle.ReleasePointer();
                    _accessor.Dispose();
                    _file.Dispose();
                    _file = null;
                    _accessor = null;
                    _poke = null;
                    _pokeDouble = null;
                }
            }
            finally
            {
                Unlock();
            }
        }

        public unsafe void Read(ulong start, ulong end, SessionResponseFunctionSingle func)
        {
            if (_pokeDouble != null)
            {
                try
                {
                    Lock();
                    // Both bounds are clamped to SampleCount; with 1000 samples, start 900 and end
                    // 1200 give 100 samples starting at sample 900. The callback gets index 0, the
                    // pointer and the count, and it runs while the lock is held. The pointer must
                    // not be kept after the callback returns.
                    var i = Math.Min(SampleCount, start);
                    var j = Math.Min(SampleCount, end);
                    var p = _pokeDouble + i;
                    ulong c = j - i;
                    func(0, p, c);
                }
                finally
                {
                    Unlock();
                }
            }
        }

        public ulong Length
        {
            get { return _length; }
        }

        public ulong SampleCount
        {
            // Divides the byte length by 8, so a trailing partial sample is ignored.
            get { return _length / sizeof(double); }
        }

        public bool IsValid
        {
            get { return _file != null; }
        }
    }
}
