// Stand-in for the agents' web services: builds the web app with every endpoint. The sign-in service is
// under /signin/, the news blog under /blog/, the portal content service under /portal/ and the agents'
// portal site, each of whose pages carries the site's menu (Data/portal.html), under /portalsite/; the
// featured videos' pages under /videos/, the web forms site (quick quote, e-application) under /forms/, and
// the insurer's site of service forms (Data/serviceforms.html) and their PDFs under /insurer/.
namespace AgentServices
{
    /// <summary>
    /// Builds the stand-in web app.
    /// </summary>
    public static class AgentServicesHost
    {
        /// <summary>
        /// Builds the app over the seeded data of the data folder (the Data folder beside it unless another is
        /// given); the key decrypts what the app encrypts.
        /// </summary>
        public static WebApplication Build(string[] args, string encryptionKey, string dataFolder = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning).AddFilter("AgentServices", LogLevel.Information);
            builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);
            builder.Services.AddSingleton(new Store(dataFolder ?? Path.Combine(AppContext.BaseDirectory, "Data"), encryptionKey));

            WebApplication app = builder.Build();
            SignInEndpoints.Map(app.MapGroup("/signin"));
            EnterpriseEndpoints.Map(app);
            ContentEndpoints.Map(app.MapGroup("/portal"));
            app.MapGet("/portalsite/{**page}", (Store store) => Results.Content(store.ReadText("portal.html"), "text/html"));
            app.MapGet("/videos/{page}", (string page, Store store) => ContentEndpoints.VideoPage(page, store));
            app.MapGet("/forms/{**page}", (string page) => ContentEndpoints.WebFormPage(page));
            app.MapGet("/insurer/customer/mobile/service-forms", (Store store) => Results.Content(store.ReadText("serviceforms.html"), "text/html"));
            app.MapGet("/insurer/forms/{form}.pdf", (string form, Store store) => ContentEndpoints.ServiceForm(form, store));
            UserActivityEndpoints.Map(app);
            HomeEndpoints.Map(app);
            CommissionEndpoints.Map(app);
            ClientEndpoints.Map(app);
            IncentiveInboxEndpoints.Map(app);
            NewBusinessEndpoints.Map(app);
            PreferenceEndpoints.Map(app);
            PolicyEndpoints.Map(app);
            PolicyValueEndpoints.Map(app);
            NewBusinessCaseEndpoints.Map(app);
            return app;
        }
    }
}
