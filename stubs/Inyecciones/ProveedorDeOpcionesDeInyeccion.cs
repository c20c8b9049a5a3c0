// Stand-in for the outside library Dalrazo.Inyecciones (not served by any registry): only what src calls.
using Microsoft.Extensions.DependencyInjection;

namespace Dalrazo.Inyecciones.Configuraciones;

/// <summary>
/// Handed to a module by the host, over the host's own service collection.
/// </summary>
public class ProveedorDeOpcionesDeInyeccion
{
    readonly OpcionesDeInyeccion inyecciones;

    public ProveedorDeOpcionesDeInyeccion(IServiceCollection p_servicios) => inyecciones = new(p_servicios);

    public OpcionesDeInyeccion Inyecciones() => inyecciones;
}

public class OpcionesDeInyeccion
{
    readonly IServiceCollection servicios;

    public OpcionesDeInyeccion(IServiceCollection p_servicios) => servicios = p_servicios;

    /// <summary>
    /// Applies the module's registrations to the host's services at once.
    /// </summary>
    public void Usa(Action<IServiceCollection> p_accion) => p_accion(servicios);
}
