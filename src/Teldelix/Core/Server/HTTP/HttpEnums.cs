namespace Teldelix.Core.Server.HTTP
{
    /// <summary>
    /// DontCare is 0, so an unset AcceptType means DontCare.
    /// </summary>
    public enum AcceptType
    {
        DontCare,
        ApplicationJson,
        ApplicationXml,
        ImagePng,
        ImageJpg,
    }

    public enum ContentType
    {
        UrlEncoded,
        MultipartFormData,
        ImagePng,
        ImageJpg,
        ApplicationJson,
        ApplicationXml,
    }

    public enum HttpMethod
    {
        Get,
        Post,
        Put,
        Delete,
        Inferred,
    }

    public enum RequestFieldValueType
    {
        Number,
        Boolean,
        String,
    }

    /// <summary>
    /// Priorities rise with the number, from Lowest at 0 to Immediate at 5, so they can be compared
    /// numerically.
    /// </summary>
    public enum RequestPriority
    {
        Lowest,
        Low,
        Normal,
        High,
        Highest,
        Immediate,
    }
}
