using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using MudBlazor.Services;
using Dalrazo.Inyecciones.Configuraciones;
using Dalrazo.Inyecciones.Modelos;

namespace Dalrazo.Blazor;

public class Modulo : IModulo
{
    public void ConfiguraServicios(ProveedorDeOpcionesDeInyeccion p_opciones, IConfiguration p_configuracion, string p_entorno)
    {
        // Registers the MudBlazor services that the table component depends on.
        p_opciones.Inyecciones().Usa(services => services.AddMudServices());
    }

    /// <summary>
    /// Left empty; the module adds no middleware or application setup.
    /// </summary>
    public void ConfiguraAplicacion(ProveedorDeOpcionesDeConfiguracion p_opciones, IHostEnvironment p_entorno)
    {
    }
}
