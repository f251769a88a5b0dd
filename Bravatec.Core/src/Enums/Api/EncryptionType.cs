/*
 * Holds two values, Encrypted = 0 and Hidden = 1, so an unset value means Encrypted.
 */
namespace Bravatec.Core.Enums.Api
{
    public enum EncryptionType
    {
        Encrypted = 0, 
        Hidden = 1
    }
}
