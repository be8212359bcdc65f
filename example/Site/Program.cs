using Braverio.SeoManager.Logic.Initialization;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddCms();
builder.Services.AddControllersWithViews();

var app = builder.Build();
app.UseStaticFiles();
app.UseRouting();
app.UseAuthentication();
app.UseAuthorization();
// Registered before MapContent, so this middleware sees requests before content endpoints run.
app.UseSEOToolbox();
app.MapContent();
app.Run();

public partial class Program { }
