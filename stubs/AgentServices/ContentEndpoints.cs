// Stand-in for the portal content service: the app-level content (upgrade and maintenance) and the
// user-level configuration, from the seeded data; and the page and thumbnail of each featured video it names.
using System.Net;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace AgentServices
{
    /// <summary>
    /// The portal content service's endpoints (under /portal).
    /// </summary>
    public static class ContentEndpoints
    {
        public static void Map(RouteGroupBuilder portal)
        {
            portal.MapGet("/enterprise/v1/getappcontent", (Store store) => Results.Json(store.ReadData("appcontent.json")));

            portal.MapGet("/enterprise/v1/getconfiguration", (HttpRequest request, Store store) =>
                store.SignedInAgent(request) == null ? Answers.Unauthorized() : Results.Json(store.ReadData("configuration.json")));
        }

        /// <summary>
        /// A page of the web forms site: the quick quote or the e-application, with its form.
        /// </summary>
        public static IResult WebFormPage(string page)
        {
            string title = page.StartsWith("quote/", StringComparison.OrdinalIgnoreCase) ? "Quick Quote" : "eApp";
            return Results.Content($"<html><head><title>{title}</title></head><body><h1>{title}</h1><form method=\"post\"></form></body></html>", "text/html");
        }

        /// <summary>
        /// A service form that the service forms page links, as a PDF with its title; a form the page does not
        /// link is not found.
        /// </summary>
        public static IResult ServiceForm(string form, Store store)
        {
            Match link = Regex.Match(store.ReadText("serviceforms.html"), $"href=\"[^\"]*/forms/{Regex.Escape(form)}\\.pdf\">([^<]+)</a>");
            return link.Success ? Results.File(PolicyEndpoints.RenderPdf(WebUtility.HtmlDecode(link.Groups[1].Value), "Service form"), "application/pdf") : Results.NotFound();
        }

        /// <summary>
        /// The page of the featured video whose link ends with the page's name: its title over its player.
        /// </summary>
        public static IResult VideoPage(string page, Store store)
        {
            JsonArray videos = store.ReadData("configuration.json")["FeaturedVideos"].AsArray();
            if (videos.FirstOrDefault(item => item.Text("VideoImageURL")?.EndsWith("/" + page, StringComparison.OrdinalIgnoreCase) == true) is JsonNode thumbnail)
            {
                // A video's thumbnail: a 16:9 picture in a colour of its own.
                byte hue = (byte)thumbnail.Text("VideoDescription").Sum(letter => letter);
                using var image = new SixLabors.ImageSharp.Image<SixLabors.ImageSharp.PixelFormats.Rgba32>(320, 180, SixLabors.ImageSharp.Color.FromRgb(hue, 90, 160));
                var png = new MemoryStream();
                SixLabors.ImageSharp.ImageExtensions.SaveAsPng(image, png);
                return Results.File(png.ToArray(), "image/png");
            }

            JsonNode video = videos.FirstOrDefault(item => item.Text("VideoLink").EndsWith("/" + page, StringComparison.OrdinalIgnoreCase));
            return video == null
                ? Results.NotFound()
                : Results.Content($"<html><head><title>{WebUtility.HtmlEncode(video.Text("VideoDescription"))}</title></head>"
                                  + $"<body><h1>{WebUtility.HtmlEncode(video.Text("VideoDescription"))}</h1><video controls></video></body></html>", "text/html");
        }
    }
}
