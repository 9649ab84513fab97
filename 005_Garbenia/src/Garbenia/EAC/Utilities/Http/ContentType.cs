/*
 * MIME type strings kept as const fields, so the compiler copies each value into the calling code.
 * Use them for HTTP Content-Type and Accept values instead of repeating literals.
 */
namespace Garbenia.EAC.Utilities.Http
{
    public static class ContentType
    {
        public const string TextPlain = "text/plain";
        public const string TextHTML = "text/html";
        public const string TextJavascript = "text/javascript";
        /// <summary>
        /// text/json is a different string from ApplicationJson's application/json; use whichever
        /// one the other side expects.
        /// </summary>
        public const string TextJson = "text/json";
        public const string TextXML = "text/xml";
        public const string ApplicationJavascript = "application/javascript";
        public const string ApplicationCSV = "application/csv";
        public const string ApplicationExcel = "application/x-excel";
        public const string ApplicationJson = "application/json";
        public const string ApplicationMicrosoftWord = "application/msword";
        public const string ApplicationPDF = "application/pdf";
        public const string ApplicationFormURLEncoded = "application/x-www-form-urlencoded";
        public const string ImageJPEG = "image/jpeg";       
    }
}
