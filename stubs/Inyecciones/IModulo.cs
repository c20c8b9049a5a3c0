// Stand-in for the outside library Dalrazo.Inyecciones (not served by any registry): only what src calls.
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Dalrazo.Inyecciones.Configuraciones;

namespace Dalrazo.Inyecciones.Modelos;

/// <summary>
/// A plug-in module that the host loads: it registers its services, then sets up the application.
/// </summary>
public interface IModulo
{
    void ConfiguraServicios(ProveedorDeOpcionesDeInyeccion p_opciones, IConfiguration p_configuracion, string p_entorno);

    void ConfiguraAplicacion(ProveedorDeOpcionesDeConfiguracion p_opciones, IHostEnvironment p_entorno);
}
