/*
 * Converts a TSource value to XML bytes and back with XmlSerializer. When either direction fails,
 * it returns null or the type's default instead of throwing. Both methods share one static
 * serializer, created again on each call.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

public class Serializer<TSource>
{
    private static XmlSerializer _Serializer;

    public static byte[] Serialize(TSource input)
    {
        try
        {
            using (MemoryStream ms = new MemoryStream())
            {
                _Serializer = new XmlSerializer(typeof(TSource));
                _Serializer.Serialize(ms, input);
                return ms.ToArray();
            }
        }
        catch
        {
            return null;
        }
    }

    public static TSource Deserialize(byte[] input)
    {
        try
        {
            // A null XmlResolver means external references in the input are not fetched.
            using (MemoryStream ms = new MemoryStream(input))
            using (XmlReader reader = XmlReader.Create(ms, new XmlReaderSettings { XmlResolver = null }))
            {
                _Serializer = new XmlSerializer(typeof(TSource));
                return (TSource)_Serializer.Deserialize(reader);
            }
        }
        catch
        {
            return default(TSource);
        }
    }
}
