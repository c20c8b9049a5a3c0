using Dalrazo.Blazor;
using Dalrazo.Inyecciones.Configuraciones;
using Ejemplo.Componentes;

var builder = WebApplication.CreateBuilder(args);
// The library's and MudBlazor's files under _content/ are served in any environment.
builder.WebHost.UseStaticWebAssets();
builder.Services.AddRazorComponents().AddInteractiveServerComponents();

// The host's part: the library's module registers its own services.
var modulo = new Modulo();
modulo.ConfiguraServicios(new ProveedorDeOpcionesDeInyeccion(builder.Services), builder.Configuration, builder.Environment.EnvironmentName);

var app = builder.Build();
modulo.ConfiguraAplicacion(new ProveedorDeOpcionesDeConfiguracion(), app.Environment);
app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();
app.Run();
