/*
 * Configures the web app: MVC whose JSON keeps property names as declared, cookie sign-in, options
 * read from configuration, a SQLite DatabaseContext, and the business services, each scoped to one
 * request. Before serving, it creates the schema if the database is missing. It then sets up
 * static files, routing, authentication, authorization and the default route.
 */
using APBusinessCore.FileUpload;
using APBusinessCore.GSTAPIIntegration;
using APBusinessCore.Industry;
using APBusinessCore.Legal;
using APBusinessCore.Login;
using APBusinessCore.State;
using APBusinessCore.Website;
using APDataLayer;
using APModels.FileUpload;
using APModels;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using TelleLia.Services.Mailservice;

var builder = WebApplication.CreateBuilder(args);

// A null naming policy makes System.Text.Json write property names as declared instead of
// camelCase.
builder.Services.AddControllersWithViews().AddJsonOptions(options => options.JsonSerializerOptions.PropertyNamingPolicy = null);
builder.Services.AddHttpContextAccessor();
// Registers IHttpClientFactory, which GSTAPIIntegrationService uses for the GST API calls.
builder.Services.AddHttpClient();
builder.Services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme)
    .AddCookie(options => options.LoginPath = "/Login");
builder.Services.Configure<Configration>(builder.Configuration.GetSection(nameof(Configration)));
builder.Services.Configure<WebLinkConfiguration>(builder.Configuration.GetSection(nameof(WebLinkConfiguration)));
builder.Services.AddDbContext<DatabaseContext>(options =>
    options.UseSqlite(builder.Configuration.GetConnectionString("DefaultConnection")));
builder.Services.AddScoped<ILegalModelFactory, LegalModelFactory>();
builder.Services.AddScoped<IPCRWebBinding, PCRWebBinding>();
builder.Services.AddScoped<IFileUpload, FileUploadService>();
builder.Services.AddScoped<IState, StateService>();
builder.Services.AddScoped<IIndustry, IndustryService>();
builder.Services.AddScoped<IGSTAPIINtegration, GSTAPIIntegrationService>();
builder.Services.AddScoped<ILogin, LoginService>();
builder.Services.AddScoped<IEmailutilityService, EmailutilityService>();

var app = builder.Build();

// DatabaseContext is scoped, so it is taken from a short-lived scope that disposes it once the
// schema check is done.
using (var scope = app.Services.CreateScope())
{
    scope.ServiceProvider.GetRequiredService<DatabaseContext>().Database.EnsureCreated();
}

app.UseStaticFiles();
app.UseRouting();
// Authentication must run before authorization so the cookie's user is known when access is
// checked.
app.UseAuthentication();
app.UseAuthorization();
app.MapControllerRoute("default", "{controller=Home}/{action=Index}/{id?}");

app.Run();
