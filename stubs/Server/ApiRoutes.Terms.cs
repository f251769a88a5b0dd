// Stand-in for the Bravatec API, terms and conditions: a user's agreement to the company's latest terms is recorded
// as a generic configuration value (key 219 of the user table 17, its value the terms' row id), as the app posts it.
using System;
using Newtonsoft.Json.Linq;

namespace Bravatec.Stubs.Server
{
    public static partial class ApiRoutes
    {
        static readonly (string Verbs, string Path, bool Open, Func<Call, JToken> Answer)[] TermsRest =
        {
            ("POST", "/v1/misc/GenericConfig", false, SetGenericConfig),
        };
    }
}
