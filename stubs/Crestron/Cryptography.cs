// Stand-in for Crestron's SIMPL# SDK (Crestron.SimplSharp.Cryptography): MD5, handed on to .NET.
// Not Crestron's code.
namespace Crestron.SimplSharp.Cryptography
{
    public class MD5
    {
        private readonly System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();

        public static MD5 Create()
        {
            return new MD5();
        }

        public byte[] ComputeHash(byte[] buffer)
        {
            return md5.ComputeHash(buffer);
        }
    }
}
