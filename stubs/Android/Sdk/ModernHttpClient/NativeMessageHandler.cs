// Stand-in for ModernHttpClient.NativeMessageHandler (modernhttpclient): the platform's HTTP stack is .NET's own here.
namespace ModernHttpClient
{
    public class NativeMessageHandler : System.Net.Http.HttpClientHandler
    {
    }
}
