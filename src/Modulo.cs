/*
 * Registers MudBlazor services and the scoped cookie service with its bound options when the
 * module system calls ConfiguraServicios. The configuration is read only for the cookie section.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using MudBlazor.Services;
using Dalrazo.Inyecciones.Configuraciones;
using Dalrazo.Inyecciones.Modelos;
using Dalrazo.Blazor.Configuraciones;
using Dalrazo.Blazor.Servicios;

namespace Dalrazo.Blazor;

public class Modulo : IModulo
{
    public void ConfiguraServicios(ProveedorDeOpcionesDeInyeccion p_opciones, IConfiguration p_configuracion, string p_entorno)
    {
        // Each Usa call adds a registration step to the injection options, which apply it to the
        // service collection.
        p_opciones.Inyecciones().Usa(services => services.AddMudServices());
        // The cookie service, with its expiry minutes bound from the section of that name.
        p_opciones.Inyecciones().Usa(services => services
            .AddScoped<IServicioDeCookies, ServicioDeCookies>()
            .Configure<OpcionesDeCookies>(p_configuracion.GetSection(nameof(OpcionesDeCookies))));
    }

    public void ConfiguraAplicacion(ProveedorDeOpcionesDeConfiguracion p_opciones, IHostEnvironment p_entorno)
    {
    }
}
