using Bunit;
using Dalrazo.Blazor;
using Dalrazo.Inyecciones.Configuraciones;
using Microsoft.Extensions.Configuration;
using MudBlazor;

namespace Dalrazo.Blazor.Tests;

/// <summary>
/// A bUnit context joined as a host joins the library: Modulo registers the services, and the
/// popover provider that MudBlazor 7 needs is on the page.
/// </summary>
public static class Contexto
{
    public static BunitContext Crea(Dictionary<string, string?>? p_configuracion = null)
    {
        var l_contexto = new BunitContext();
        l_contexto.JSInterop.Mode = JSRuntimeMode.Loose;
        var l_configuracion = new ConfigurationBuilder().AddInMemoryCollection(p_configuracion ?? new()).Build();
        new Modulo().ConfiguraServicios(new ProveedorDeOpcionesDeInyeccion(l_contexto.Services), l_configuracion, "Test");
        l_contexto.Render<MudPopoverProvider>();
        return l_contexto;
    }
}
