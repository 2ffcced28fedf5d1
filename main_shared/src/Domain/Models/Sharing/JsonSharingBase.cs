/*
 * Fields common to sharing payloads: place name, optional coordinates, a page count and an
 * optional color value.
 */
namespace main_shared.Domain.Models.Sharing
{
    public class JsonSharingBase
    {
        public string GeoLocation { get; set; }

        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        public int PagesCount { get; set; }

        public int? ColorValue { get; set; }
    }
}
