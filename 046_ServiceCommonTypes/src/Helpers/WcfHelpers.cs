using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Runtime.Serialization;
using System.IO;
using ServiceCommonTypes.Encoders;
using System.ServiceModel;

namespace ServiceCommonTypes.Helpers
{
    /// <summary>
    /// Helper class.
    /// </summary>
    public class CustomBindHelper
    {
        /// <summary>
        /// Builds a custom binding from the given binding, replacing its message
        /// encoding element with a GZip encoder for compressed messages.
        /// </summary>
        /// <param name="binding">The binding.</param>
        /// <returns>A new binding that uses GZip compression.</returns>
        public static CustomBinding BuildCustomBinding(Binding binding)
        {
            var elements = binding.CreateBindingElements();
            var mtomBindingElements = new BindingElementCollection();

            foreach (var element in elements)
            {
                // Every encoding element becomes a GZip encoder and the rest keep their order, so
                // the transport stays last. A binding with no encoder element gets no compression.
                if (element is MessageEncodingBindingElement)
                {
                    // Add GZip compression
                    mtomBindingElements.Add(new GZipMessageEncodingBindingElement());
                }
                else
                    mtomBindingElements.Add(element);
            }

            return new CustomBinding(mtomBindingElements);
        }

        /// <summary>
        /// This function enables methods that accept a List.
        /// </summary>
        /// <param name="endpoint"></param>
        public static void ConfigureClientEndpoint(ServiceEndpoint endpoint)
        {
            var dataBehavior = (DataContractSerializerOperationBehavior)null;
            foreach (var operation in endpoint.Contract.Operations)
            {
                dataBehavior = operation.Behaviors.Find<DataContractSerializerOperationBehavior>();
                // Operations without a data contract serializer behavior keep their default item
                // limit.
                if (dataBehavior != null)
                    dataBehavior.MaxItemsInObjectGraph = int.MaxValue;
            }
        }
    }

    /// <summary>
    /// Helper class.
    /// </summary>
    public abstract class ServiceHelpers
    {
        /// <summary>
        /// This function gets the serialized size of a variable val,
        /// returns 0 on error.
        /// </summary>
        /// <param name="val">Any variable like int, string, list.</param>
        /// <returns></returns>
        public static int GetObjectSize(object val)
        {
            int ret;
            using (Stream stream = new MemoryStream())
            {
                try
                {
                    // Only SerializationException maps to 0; other exceptions from the serializer
                    // propagate. An object with no set members may also serialize to 0 bytes.
                    ProtoBuf.Serializer.Serialize(stream, val);
                    // Length is read before Close, which disposes the stream.
                    ret = (int)stream.Length;
                    stream.Close();
                }
                catch (SerializationException)
                {
                    ret = 0;
                }
                return ret;
            }
        }
    }
}
