/*
 * A stored or sent payload: the data string, its format version (-1 when the caller has none)
 * and how the string is written (JSON).
 */
namespace Alsanor.Services.Core.Data
{
    public class SbsRichData : ISbsData
    {
        public enum RepresentationFormat
        {
            Json
        }

        public string Data { get; set; }
        public int FormatVersion { get; set; }
        public RepresentationFormat Representation { get; set; }

        public SbsRichData() : this(null, -1) { }

        public SbsRichData(string data, int formatVersion)
        {
            Data = data;
            FormatVersion = formatVersion;
            Representation = RepresentationFormat.Json;
        }

        public SbsRichData(string data, RepresentationFormat representation) : this(data, -1)
        {
            Representation = representation;
        }
    }
}
