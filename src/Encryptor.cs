using System.IO;
using System.Security.Cryptography;

/// <summary>
/// Wraps one RijndaelManaged instance in CBC mode with PKCS7 padding; block and key sizes come from
/// the array lengths, so a 16 byte IV gives a 128 bit block. Each encryption takes a fresh random IV
/// and writes it ahead of the ciphertext, where decryption reads it back.
/// </summary>
public class Encryptor
{
    private RijndaelManaged CryptoProvider;

    public Encryptor(byte[] key, byte[] iv)
    {
        this.CryptoProvider = new RijndaelManaged
        {
            BlockSize = (iv.Length * 8),
            KeySize = (key.Length * 8),
            Key = key,
            IV = iv,
            Mode = CipherMode.CBC,
            Padding = PaddingMode.PKCS7
        };
    }

    /// <summary>
    /// Serializes the value to XML, then encrypts it; any failure returns null rather than
    /// throwing.
    /// </summary>
    public byte[] Encrypt<TSource>(TSource encryptThis)
    {
        try
        {
            CryptoProvider.GenerateIV();
            using (MemoryStream msEncrypt = new MemoryStream())
            using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, CryptoProvider.CreateEncryptor(), CryptoStreamMode.Write))
            {
                msEncrypt.Write(CryptoProvider.IV, 0, CryptoProvider.IV.Length);
                byte[] processThis = Serializer<TSource>.Serialize(encryptThis);
                csEncrypt.Write(processThis, 0, processThis.Length);
                // FlushFinalBlock writes the padded last block, and must run before ToArray or the
                // output is truncated.
                csEncrypt.FlushFinalBlock();
                return msEncrypt.ToArray();
            }
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Returns default(TSource) on any failure, so callers cannot tell a bad key or corrupt data
    /// from a stored default.
    /// </summary>
    public TSource Decrypt<TSource>(byte[] decryptThis)
    {
        try
        {
            byte[] iv = new byte[CryptoProvider.IV.Length];
            System.Array.Copy(decryptThis, iv, iv.Length);
            using (MemoryStream msDecrypt = new MemoryStream(decryptThis, iv.Length, decryptThis.Length - iv.Length))
            using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, CryptoProvider.CreateDecryptor(CryptoProvider.Key, iv), CryptoStreamMode.Read))
            {
                byte[] processThis = new byte[msDecrypt.Length];
                System.Array.Resize(ref processThis, csDecrypt.ReadAtLeast(processThis, processThis.Length, false));
                csDecrypt.Flush();
                return Serializer<TSource>.Deserialize(processThis);
            }
        }
        catch
        {
            return default(TSource);
        }
    }
}
