using System;
using Newtonsoft.Json.Linq;

namespace Bravatec.Xamarin.Forms
{
    /// <summary>A single text answer of a procedure or web method, e.g. "Success" or a new session id.</summary>
    public class StringResult
    {
        public string Value { get; set; }
    }

    /// <summary>The id of a record a call created or changed.</summary>
    public class IdObj
    {
        public int Id { get; set; }
    }

    /// <summary>The id of a record a procedure inserted.</summary>
    public class NewIdObj
    {
        public int NewId { get; set; }
    }
}

namespace Bravatec.Xamarin.Forms.CustomViews
{
    /// <summary>An answer that says whether it worked and carries its data.</summary>
    public class JsonResponse
    {
        public bool result { get; set; }
        public JToken data { get; set; }
    }
}
