namespace DLibCommon.Storage.Streams
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using DLibCommon.Encryption;

    /// <summary>
    /// A stream encrypted with a password: AES-256 in counter mode, the key derived from the
    /// password and a random salt. The inner stream starts with the salt and the counter's nonce
    /// (HeaderSize bytes), then holds the data, byte for byte, so Length, Position and Seek work
    /// as on plain data. An empty writable inner stream is given a new header; any other is read.
    /// A wrong password is not detected here: it reads as other bytes.
    /// </summary>
    public class EncryptedStream : Stream
    {
        internal const int HeaderSize = 32;

        private readonly Stream inner;
        private readonly ICryptoTransform aes;
        private readonly byte[] nonce = new byte[16];
        private readonly byte[] keyStream = new byte[16];
        private long keyStreamBlock = -1;
        private long position;

        public EncryptedStream(Stream inner, string password)
        {
            this.inner = inner;
            byte[] salt = new byte[16];
            if (inner.Length == 0 && inner.CanWrite)
            {
                salt = PasswordKey.NewSalt();
                Array.Copy(PasswordKey.NewSalt(), nonce, 16);
                inner.Write(salt, 0, 16);
                inner.Write(nonce, 0, 16);
            }
            else
            {
                inner.Position = 0;
                if (inner.Read(salt, 0, 16) != 16 || inner.Read(nonce, 0, 16) != 16)
                    throw new InvalidDataException("The stream is not an encrypted stream.");
            }
            using (Aes cipher = Aes.Create())
            {
                cipher.Mode = CipherMode.ECB;
                cipher.Padding = PaddingMode.None;
                aes = cipher.CreateEncryptor(PasswordKey.Derive(password, salt), null);
            }
        }

        public override bool CanRead { get { return inner.CanRead; } }

        public override bool CanSeek { get { return inner.CanSeek; } }

        public override bool CanWrite { get { return inner.CanWrite; } }

        public override long Length { get { return inner.Length - HeaderSize; } }

        public override long Position
        {
            get { return position; }
            set { inner.Position = value + HeaderSize; position = value; }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int read = inner.Read(buffer, offset, count);
            Apply(buffer, offset, read);
            return read;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            byte[] data = new byte[count];
            Array.Copy(buffer, offset, data, 0, count);
            Apply(data, 0, count);
            inner.Write(data, 0, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            Position = offset + (origin == SeekOrigin.Current ? position : origin == SeekOrigin.End ? Length : 0);
            return position;
        }

        public override void SetLength(long value)
        {
            inner.SetLength(value + HeaderSize);
        }

        public override void Flush()
        {
            inner.Flush();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                inner.Dispose();
                aes.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// XORs the bytes with the key stream from the current position on, and moves past them
        /// </summary>
        private void Apply(byte[] data, int offset, int count)
        {
            for (int i = 0; i < count; i++, position++)
            {
                long block = position / 16;
                if (block != keyStreamBlock)
                {
                    byte[] counter = (byte[])nonce.Clone();
                    byte[] blockBytes = BitConverter.GetBytes(block);
                    for (int b = 0; b < 8; b++)
                        counter[8 + b] ^= blockBytes[b];
                    aes.TransformBlock(counter, 0, 16, keyStream, 0);
                    keyStreamBlock = block;
                }
                data[offset + i] ^= keyStream[position % 16];
            }
        }
    }
}
