/*
 * Shares one port number between processes through a named memory-mapped region guarded by a named
 * mutex. The singleton opens or creates both once; the Port getter reads the first 32-bit value
 * under the lock and adopts it only if it carries the mask, otherwise keeping the last known port
 * (initially the default), while the setter writes the port tagged with the mask.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Threading;

namespace JalmeLio
{
    /**
     * 以文件映射方式进行进程间数据共享
     */
    internal class NamedSharePort : IDisposable
    {
        public static readonly NamedSharePort Instance = new NamedSharePort();

        /// <summary>
        /// Marks a stored value as written; the port itself sits in the low 16 bits.
        /// </summary>
        private const int MASK = 0x5A5A0000;

        private const string SHARE_MM_NAME = "ELTAREN_FIREFOX_PORT";
        private const string SHARE_MM_MTX_NAME = "ELTAREN_FIREFOX_PORT_MUTEX";
        private const int CAPACITY = 32;
        private const int DEFAULT = 9634;

        private MemoryMappedFile _mmf;
        private Mutex _mutex;

        private int _port;
        private bool _isDisposed = false;

        private NamedSharePort()
        {
            _mmf = MemoryMappedFile.CreateOrOpen(SHARE_MM_NAME, CAPACITY);
            if (!Mutex.TryOpenExisting(SHARE_MM_MTX_NAME, out _mutex))
            {
                // Requests ownership on creation and releases it right away, so the mutex starts
                // unowned for later WaitOne calls.
                _mutex = new Mutex(true, SHARE_MM_MTX_NAME, out bool createNew);
                _mutex.ReleaseMutex();
            }
            _port = DEFAULT;
        }

        public int Port {
            get {
                _mutex.WaitOne();
                using (MemoryMappedViewStream stream = _mmf.CreateViewStream(0, CAPACITY))
                {
                    var reader = new BinaryReader(stream);
                    int forReading = reader.ReadInt32();
                    // All mask bits must be set: writing 9634 stores 9634 | MASK, and reading
                    // masks with 0xFFFF to give 9634 back.
                    if ((forReading & MASK) == MASK)
                    {
                        // 有掩码说明有数据，没有掩码不改变读取后的结果
                        _port = forReading & 0xFFFF;
                    }
                }
                _mutex.ReleaseMutex();
                return _port;
            }
            set {
                _port = value;
                _mutex.WaitOne();
                using (MemoryMappedViewStream stream = _mmf.CreateViewStream())
                {
                    var writer = new BinaryWriter(stream);
                    // Only the low 16 bits of the value survive a later read.
                    writer.Write(_port | MASK);
                }
                _mutex.ReleaseMutex();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                // Only the explicit Dispose path closes the mutex and mapping.
                if (disposing)
                {
                    _mutex.Dispose();
                    _mmf.Dispose();
                }
                _isDisposed = true;
            }
        }
             
        ~NamedSharePort()
        {
            Dispose(false);
        }
    }
}
