/*
 * Holds one HTTP header name and its value as a read-only pair; OAuthUtilities fills it with
 * "Authorization" and the signed header text, or returns a default one with both null when its
 * OAuth 1.0 input is rejected.
 */
namespace Teldelix.Core.Server.Security
{
    public struct OAuthHeaderData
    {
        private string     _header;
        private string     _contents;


        public OAuthHeaderData( string header, string contents)
        {
            _header     = header;
            _contents   = contents;
        }


        public string Header
        {
            get { return _header; }
        }

        public string Contents
        {
            get { return _contents; }
        }

        public override string ToString()
        {
            return string.Format("Header: {0}, Contents: {1}", _header, _contents);
        }

    }


}
