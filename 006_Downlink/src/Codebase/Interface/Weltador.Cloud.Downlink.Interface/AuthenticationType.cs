/*
 * Lists the kinds of authentication as plain enum members.
 */
namespace Weltador.Cloud.Downlink.Interface
{
    public enum AuthenticationType
    {
        Authentication,
        Session,
        AuthenticatorToken
    };
}
