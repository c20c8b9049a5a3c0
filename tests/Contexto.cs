using Bunit;
using Dalrazo.Inyecciones.Configuraciones;
using Microsoft.Extensions.Configuration;
using MudBlazor;

namespace Dalrazo.Blazor.Tests;

/// <summary>
/// A bUnit context joined as a host joins the library: Modulo registers the services, and the
/// popover and dialog providers that MudBlazor 7 needs are on the page.
/// </summary>
public class Contexto : BunitContext
{
    public IRenderedComponent<MudPopoverProvider> Popovers { get; }

    public IRenderedComponent<MudDialogProvider> Dialogos { get; }

    public Contexto(Dictionary<string, string?>? p_configuracion = null)
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        var l_configuracion = new ConfigurationBuilder().AddInMemoryCollection(p_configuracion ?? new()).Build();
        new Modulo().ConfiguraServicios(new ProveedorDeOpcionesDeInyeccion(Services), l_configuracion, "Test");
        Popovers = Render<MudPopoverProvider>();
        Dialogos = Render<MudDialogProvider>();
    }
}
