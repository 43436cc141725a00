// STAND-IN server (stubs/ApiServer): the string cipher of the native stand-in SolnoRoSecurity
// (stubs/native), called the same way as the client's QuaroDor.Common, so that both sides agree.
using System.Runtime.InteropServices;
using System.Text;

namespace ApiServer;

static class Cipher
{
    [DllImport("SolnoRoSecurity.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern IntPtr EncryptStr(int type, string text, bool isHex, StringBuilder outText);

    [DllImport("SolnoRoSecurity.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern IntPtr DecryptStr(int type, string text, bool isHex, StringBuilder outText);

    [DllImport("SolnoRoSecurity.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern IntPtr AESEncryptStr(string key, string iv, string text, bool isHex, StringBuilder outText);

    /// <summary>Type-0 cipher in Base64, as ServiceBase decrypts Key and Token and encrypts Params.</summary>
    public static string Encrypt(string text)
    {
        var b = new StringBuilder(text.Length * 2);
        EncryptStr(0, text, false, b);
        return b.ToString().Trim();
    }

    public static string Decrypt(string text)
    {
        var b = new StringBuilder(text.Length);
        DecryptStr(0, text, false, b);
        return b.ToString().Trim();
    }

    /// <summary>AES with the user's key and an empty iv, as ServiceBase.DecryptData reads Data.</summary>
    public static string AesEncrypt(string key, string text)
    {
        var b = new StringBuilder(text.Length * 2);
        AESEncryptStr(key, "", text, false, b);
        return b.ToString().Trim();
    }
}
