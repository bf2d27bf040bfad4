/*
 * Adds GZip compression to a WCF binding by wrapping another message encoding. The binding element
 * creates a factory, and the factory wraps the inner encoder once. That encoder compresses every
 * outgoing message after the inner one has serialized it, and decompresses every incoming one
 * before handing it to the inner one. The message version and the reader quotas come from the
 * inner element, and the content type on the wire is the fixed GZip type.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.ServiceModel.Channels;

namespace ServiceCommonTypes.Encoders
{
    /// <summary>
    /// Message encoding element that compresses every message with GZip around an inner encoder
    /// (text by default).
    /// </summary>
    public sealed class GZipMessageEncodingBindingElement : MessageEncodingBindingElement
    {
        public GZipMessageEncodingBindingElement()
            : this(new TextMessageEncodingBindingElement())
        {
        }

        public GZipMessageEncodingBindingElement(MessageEncodingBindingElement innerEncodingElement)
        {
            this.InnerMessageEncodingBindingElement = innerEncodingElement;
        }

        public MessageEncodingBindingElement InnerMessageEncodingBindingElement { get; set; }

        public override MessageVersion MessageVersion
        {
            // Version reads and writes go straight to the inner element, so the two never
            // disagree.
            get { return this.InnerMessageEncodingBindingElement.MessageVersion; }
            set { this.InnerMessageEncodingBindingElement.MessageVersion = value; }
        }

        public override MessageEncoderFactory CreateMessageEncoderFactory()
        {
            // Each call builds a new factory over a new inner factory.
            return new GZipMessageEncoderFactory(this.InnerMessageEncodingBindingElement.CreateMessageEncoderFactory());
        }

        public override BindingElement Clone()
        {
            // The inner element is cloned too, so changing the clone's inner settings leaves this
            // element unchanged.
            return new GZipMessageEncodingBindingElement((MessageEncodingBindingElement)this.InnerMessageEncodingBindingElement.Clone());
        }

        public override T GetProperty<T>(BindingContext context)
        {
            // Reader quotas come from the inner element, so its size limits govern the
            // decompressed messages. Every other property goes to the base lookup.
            if (typeof(T) == typeof(System.Xml.XmlDictionaryReaderQuotas))
                return this.InnerMessageEncodingBindingElement.GetProperty<T>(context);
            return base.GetProperty<T>(context);
        }

        public override IChannelFactory<TChannel> BuildChannelFactory<TChannel>(BindingContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));
            // Adding itself to the binding parameters lets the transport further down the stack
            // find this encoding element when it builds its factory.
            context.BindingParameters.Add(this);
            return context.BuildInnerChannelFactory<TChannel>();
        }
    }

    internal sealed class GZipMessageEncoderFactory : MessageEncoderFactory
    {
        private readonly MessageEncoder encoder;

        public GZipMessageEncoderFactory(MessageEncoderFactory innerFactory)
        {
            if (innerFactory == null)
                throw new ArgumentNullException(nameof(innerFactory));
            // Only one encoder is created, and it is reused for every message from this factory.
            this.encoder = new GZipMessageEncoder(innerFactory.Encoder);
        }

        public override MessageEncoder Encoder
        {
            get { return this.encoder; }
        }

        public override MessageVersion MessageVersion
        {
            get { return this.encoder.MessageVersion; }
        }
    }

    internal sealed class GZipMessageEncoder : MessageEncoder
    {
        private const string GZipContentType = "application/x-gzip";
        private readonly MessageEncoder innerEncoder;

        internal GZipMessageEncoder(MessageEncoder innerEncoder)
        {
            this.innerEncoder = innerEncoder ?? throw new ArgumentNullException(nameof(innerEncoder));
        }

        public override string ContentType
        {
            get { return GZipContentType; }
        }

        public override string MediaType
        {
            get { return GZipContentType; }
        }

        public override MessageVersion MessageVersion
        {
            get { return this.innerEncoder.MessageVersion; }
        }

        public override bool IsContentTypeSupported(string contentType)
        {
            return contentType == GZipContentType || this.innerEncoder.IsContentTypeSupported(contentType);
        }

        public override Message ReadMessage(ArraySegment<byte> buffer, BufferManager bufferManager, string contentType)
        {
            // The compressed bytes are copied out first because the pooled buffer is returned on
            // the next line and the pool may hand it out again.
            byte[] compressed = new byte[buffer.Count];
            Array.Copy(buffer.Array, buffer.Offset, compressed, 0, buffer.Count);
            bufferManager.ReturnBuffer(buffer.Array);
            byte[] plain;
            using (MemoryStream source = new MemoryStream(compressed))
            using (GZipStream gzip = new GZipStream(source, CompressionMode.Decompress))
            using (MemoryStream target = new MemoryStream())
            {
                gzip.CopyTo(target);
                plain = target.ToArray();
            }
            // The decompressed bytes go into a buffer taken from the same manager that the inner
            // encoder receives. TakeBuffer may return a larger array, so the segment length, not
            // the array length, marks the end of the message.
            byte[] pooled = bufferManager.TakeBuffer(plain.Length);
            Array.Copy(plain, pooled, plain.Length);
            Message message = this.innerEncoder.ReadMessage(new ArraySegment<byte>(pooled, 0, plain.Length), bufferManager);
            // Records this encoder, not the inner one, as the message's encoder.
            message.Properties.Encoder = this;
            return message;
        }

        public override Message ReadMessage(Stream stream, int maxSizeOfHeaders, string contentType)
        {
            // leaveOpen true keeps the transport stream open when the GZip stream is closed. The
            // inner encoder pulls decompressed bytes from it as it reads.
            GZipStream gzip = new GZipStream(stream, CompressionMode.Decompress, true);
            return this.innerEncoder.ReadMessage(gzip, maxSizeOfHeaders);
        }

        public override ArraySegment<byte> WriteMessage(Message message, int maxMessageSize, BufferManager bufferManager, int messageOffset)
        {
            // The inner encoder writes at offset 0 into its own pooled buffer; the caller's offset
            // is applied only to the compressed result.
            ArraySegment<byte> plain = this.innerEncoder.WriteMessage(message, maxMessageSize, bufferManager, 0);
            byte[] compressed;
            using (MemoryStream target = new MemoryStream())
            {
                // The GZip stream is disposed before ToArray so that its final block and trailer
                // are in the memory stream.
                using (GZipStream gzip = new GZipStream(target, CompressionMode.Compress, true))
                    gzip.Write(plain.Array, plain.Offset, plain.Count);
                compressed = target.ToArray();
            }
            bufferManager.ReturnBuffer(plain.Array);
            // Example: with offset 4 and 100 compressed bytes, the code takes at least 104 bytes,
            // copies the data to positions 4 to 103 and returns the segment (pooled, 4, 100),
            // which leaves the first bytes free for the transport.
            byte[] pooled = bufferManager.TakeBuffer(compressed.Length + messageOffset);
            Array.Copy(compressed, 0, pooled, messageOffset, compressed.Length);
            return new ArraySegment<byte>(pooled, messageOffset, compressed.Length);
        }

        public override void WriteMessage(Message message, Stream stream)
        {
            // The GZip stream is disposed before Flush, so its trailer is written first; leaveOpen
            // keeps the caller's stream open.
            using (GZipStream gzip = new GZipStream(stream, CompressionMode.Compress, true))
                this.innerEncoder.WriteMessage(message, gzip);
            stream.Flush();
        }
    }
}
