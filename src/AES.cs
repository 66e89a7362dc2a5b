using System;
using System.Linq;
using System.Security.Cryptography;

/// <summary>
/// Encrypts the save with AES under a key held in the class. A marker is encrypted in front of the
/// data, so Decrypt throws on data that it did not make.
/// </summary>
public class AES
{
    private static readonly byte[] key = { 0x11, 0x4E, 0xB0, 0xB3, 0x88, 0x0D, 0xFB, 0xE9, 0x29, 0xEB, 0x33, 0x84, 0x5F, 0xF3, 0x25, 0x0B, 0x58, 0x1F, 0xA1, 0x47, 0x0D, 0xBA, 0xF3, 0x21, 0x6D, 0x5C, 0x28, 0x14, 0xFC, 0x5E, 0x97, 0x64 };
    private static readonly byte[] iv = { 0xC8, 0x20, 0x82, 0x2E, 0xDB, 0xB9, 0x76, 0xE8, 0x02, 0xA3, 0x75, 0x75, 0xA4, 0x18, 0xF4, 0x6F };
    private static readonly byte[] marker = { 0x53, 0x41, 0x56, 0x45, 0x35, 0x00, 0x00, 0x01 };

    public static byte[] Encrypt(byte[] data)
    {
        using (Aes aes = Aes.Create())
        using (ICryptoTransform encryptor = aes.CreateEncryptor(key, iv))
        {
            byte[] plain = marker.Concat(data).ToArray();
            return encryptor.TransformFinalBlock(plain, 0, plain.Length);
        }
    }

    public static byte[] Decrypt(byte[] data)
    {
        using (Aes aes = Aes.Create())
        using (ICryptoTransform decryptor = aes.CreateDecryptor(key, iv))
        {
            byte[] plain = decryptor.TransformFinalBlock(data, 0, data.Length);
            if (plain.Length < marker.Length || !plain.Take(marker.Length).SequenceEqual(marker))
                throw new CryptographicException("Not a savegame of this game");
            return plain.Skip(marker.Length).ToArray();
        }
    }
}
