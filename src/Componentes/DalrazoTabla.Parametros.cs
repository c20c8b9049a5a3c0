/*
 * Parameters that configure the table component: what it shows, the paging options and the
 * callback that loads each page.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Dalrazo.Blazor.Servicios;
using Dalrazo.Core.Filtros;

namespace Dalrazo.Blazor.Componentes;

public partial class DalrazoTabla<T>
{
    [Parameter]
    public RenderFragment? Acciones { get; set;}
    
    /// <summary>
    /// This is called without a null check on every load, so the host must supply it.
    /// </summary>
    [Parameter]
    public Func<DatosDeTabla<T>, Task> BusquedaDeDatosPaginados { get; set; } = default!;

    [Parameter]
    public bool Filtrable { get; set; }
    
    [Parameter]
    public List<int> OpcionesDeElementosPorPagina { get; set; } = new() { 10, 20, 50, 100};
    
    /// <summary>
    /// By default, every member of TipoBusqueda is offered.
    /// </summary>
    [Parameter]
    public IEnumerable<TipoBusqueda> TiposBusqueda { get; set; } = Enum.GetValues<TipoBusqueda>();
    
    [Parameter]
    public bool Buscable { get; set; }
    
    /// <summary>
    /// Read once when the component initialises.
    /// </summary>
    [Parameter]
    public int ElementosPorPaginaInicial { get; set; } = 10;
    
    [Parameter]
    public bool EsRecargaEmpujada { get; set; }  = true;

    [Parameter]
    public bool MostrarTitulo { get; set; } = true;

    [Parameter]
    public bool Refrescable { get; set; }
    
}
