/*
 * Lists sign-on provider kinds with explicit values from 0 to 12, and None = 0 is what an unset
 * value reads as.
 */
namespace Bravatec.Core.Enums.Api
{
    public enum SingleSignOnType
    {
        None = 0, 
        Fourth = 1, 
        RewardGateway = 2, 
        Token = 3, 
        Internal = 4, 
        Facebook = 5, 
        Google = 6, 
        Yapster = 7, 
        Nordebex = 8, 
        Azure = 9, 
        Access = 10, 
        OpenID = 11,
        Sona = 12
    }
}
