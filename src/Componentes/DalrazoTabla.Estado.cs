/*
 * Keeps the table's paging, sorting, search and filter state in the shared estado object and turns
 * it into load requests. Each user action edits estado, and the async ones then call
 * RecargaTablaAsync. When the table reloads, CargaDatosDeTabla reads estado, builds the selected
 * filters and hands a DatosDeTabla to the BusquedaDeDatosPaginados callback, which fills it in.
 * Actions that change which rows match set Pagina back to 0 first. Removing a search or clearing
 * the sort only edits estado and leaves the reload to the caller.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Humanizer;
using Dalrazo.Blazor.Servicios;
using Dalrazo.Core.Filtros;

namespace Dalrazo.Blazor.Componentes;

public partial class DalrazoTabla<T>
{
    /// <summary>
    /// Shared empty list, used in place of a filter whose Valores is null so that every added
    /// filter gets a list.
    /// </summary>
    readonly List<DatoValorDeFiltro> sinValores = new(0);
    /// <summary>
    /// Lower-cased labels of every column and then every filter, each group in label order, with
    /// duplicates kept.
    /// </summary>
    List<string> sugerenciasDeBusqueda = new();
    readonly List<T> tablaVacia = new(0);

    /// <summary>
    /// The MudBlazor table state passed in is not read; paging, sorting and searches come from
    /// estado instead.
    /// </summary>
    async Task<TableData<T>> CargaDatosDeTabla(TableState p_estadoTablaMudBlazor)
    {
        
        // Only filters with at least one selected value reach the callback.
        var resultado = new DatosDeTabla<T>
        {
            Filtros = GeneraFiltrosParaFormatoColeccion(estado.EstadoFiltros)
        };
        
        // The callback receives the result object and must fill its items and total before this
        // returns it.
        await BusquedaDeDatosPaginados(resultado);
        
        return resultado;
    }
    
    protected override void OnInitialized()
    {
        // The initial page size is copied only once, so a later change to
        // ElementosPorPaginaInicial has no effect here.
        estado.ElementosPagina = ElementosPorPaginaInicial;
        
        // Sorting uses the original labels and lower-casing comes afterwards, so the order can
        // differ from a sort on the lower-cased text.
        sugerenciasDeBusqueda = Columnas
            .OrderBy(c => c.Etiqueta)
            .Select(c => c.Etiqueta.ToLower())
            .Concat(Filtros
                .OrderBy(c => c.Etiqueta).Select(c => c.Etiqueta.ToLower())
            )
            .ToList();
        
    }
    
    void AlternaOrdenacion(InfoColumna<T> p_dato)
    {
        // Clicking the sorted column again goes from ascending to descending, and a third click
        // clears the sort; clicking another column starts it at ascending.
        if (estado.NombreColumnaOrdenacion == p_dato.Nombre)
        {
            if (estado.DireccionOrdenacion == SortDirection.Descending)
            {
                estado.NombreColumnaOrdenacion = null;
                estado.DireccionOrdenacion = SortDirection.None;
            }
            else
            {
                estado.DireccionOrdenacion ++;
            }
        }
        else
        {
            estado.NombreColumnaOrdenacion = p_dato.Nombre;
            estado.DireccionOrdenacion = SortDirection.Ascending;
        }
    }
    
    async Task RecargaTablaAsync()
    {
        // Before the table reference is set there is nothing to reload, so the call does nothing.
        if (tabla is not null)
            await RecargarDatos();
    }
    
    async Task LimpiaFiltrosAsync()
    {
        // Filters stay in the list with no value selected, so they drop out of the request, and
        // the current page is kept.
        foreach (var l_filtro in estado.EstadoFiltros)
            foreach (var l_valor in l_filtro.Valores)
                l_valor.Seleccionado = false;
    
        await RecargaTablaAsync();
    }
    
    void LimpiaBusquedas()
    {
        estado.EstadoBusquedas.Clear();
    }
    
    void TerminaBusqueda(EstadoBusqueda p_estadoBusqueda)
    {
        estado.EstadoBusquedas.Remove(p_estadoBusqueda);
    }
    
    void TerminaBusqueda(TipoBusqueda p_tipo)
    {
        // Only the first search of that type is removed.
        var l_estadoBusqueda = estado.EstadoBusquedas.FirstOrDefault(c => c.TipoBusqueda == p_tipo);
        if (l_estadoBusqueda is not null)
            estado.EstadoBusquedas.Remove(l_estadoBusqueda);
    }
    
    async Task CambiaFiltrosAsync()
    {
        estado.Pagina = 0;
        await RecargaTablaAsync();
    }
    
    async Task CambiaExpansorAsync() =>
    
        await RecargaTablaAsync();
    
    async Task CambiaPaginadorAsync()
    {
        estado.Pagina = 0;
        await RecargaTablaAsync();
    }
    
    void AnadeBusqueda(InfoColumna<T>? p_columna, bool p_esFiltroExterno, bool p_esBusquedaExterna)
    {
        if (p_columna is null)
            return;
    
        // A second search on the same column is ignored.
        if (!estado.EstadoBusquedas.Any(c => c.NombreColumna == p_columna.Nombre))
        {
            estado.EstadoBusquedas.Add(
                new()
                {
                    TipoBusqueda = TipoBusqueda.Contiene,
                    EtiquetaColumna = p_columna.Etiqueta,
                    NombreColumna = p_columna.Nombre,
                    Seleccionado = p_esFiltroExterno
                });
    
            // Callers that say the search is external reload the table themselves, so a re-render
            // is only requested when neither flag is set.
            if (!p_esFiltroExterno && !p_esBusquedaExterna)
                StateHasChanged();
        }
    }
    
    public async Task AnadeBusqueda(InfoColumna<T>? p_columna) =>
    
        await AnadeBusquedaAsync(p_columna);
    
    async Task AnadeBusquedaAsync(InfoColumna<T>? p_columna)
    {
        // A search added through the public method starts out selected and reloads the table at
        // once.
        AnadeBusqueda(p_columna, true, false);
    
        await RecargaTablaAsync();
    }
    
    public async Task AnadeFiltro(DatoFiltro p_filtro) =>
    
        await AnadeFiltroAsync(p_filtro, new());
    
    public async Task AnadeFiltro(DatoFiltro p_filtro, List<string> p_valoresSeleccionados) =>
    
        await AnadeFiltroAsync(p_filtro, p_valoresSeleccionados);
    
    async Task AnadeFiltroAsync(DatoFiltro p_filtro, List<string> p_valoresSeleccionados)
    {
        // A filter with the same Nombre is ignored and the table is not reloaded.
        if (!estado.EstadoFiltros.Any(c => c.Nombre == p_filtro.Nombre))
        {
            estado.EstadoFiltros.Add(
                new()
                {
                    Nombre = p_filtro.Nombre,
                    Etiqueta = p_filtro.Etiqueta,
                    Valores = (p_filtro.Valores ?? sinValores)
                        .Select(c => new EstadoValorDeFiltro { Valor = c.Valor, Cantidad = c.Cantidad, Seleccionado = p_valoresSeleccionados.Contains(c.Valor) })
                        .ToList()
                });
    
            await RecargaTablaAsync();
        }
    }
    
    void OnTextChanged(string? p_texto, EstadoBusqueda p_estadoBusqueda)
    {
        // Typing only stores the text; AplicaDatosDeBusqueda resets the page and reloads.
        if (p_texto == p_estadoBusqueda.Busqueda)
            return;
    
        p_estadoBusqueda.Busqueda = p_texto;
    }
    
    async Task AplicaDatosDeBusqueda()
    {
        estado.Pagina = 0;
        await RecargaTablaAsync();
    }
    
    async Task TerminaFiltro(EstadoFiltro p_estadoFiltro)
    {
        foreach (var l_valor in p_estadoFiltro.Valores)
            l_valor.Seleccionado = false;
    
        await RecargaTablaAsync();
    }
    
    async Task ElementosPorPaginaHasChanged(int p_elementosPorPagina)
    {
        if (estado.ElementosPagina != p_elementosPorPagina)
        {
            estado.ElementosPagina = p_elementosPorPagina;
            await RecargaTablaAsync();
        }
    }
    
    /// <summary>
    /// For example, 4 values with "A" and "C" selected show "A, C", and no selection gives an empty
    /// string; above 10 values a count summary is used.
    /// </summary>
    object ConstruyeValoresDeFiltro(EstadoFiltro p_estadoFiltro) =>
        p_estadoFiltro.Valores.Count > 10
            ? MultiSelectionText(p_estadoFiltro)
            : string.Join(", ", p_estadoFiltro.Valores.Where(c => c.Seleccionado).Select(dato => dato.Valor));
    
    /// <summary>
    /// A single selection keeps the label as it is; any other count pluralises it.
    /// </summary>
    string MultiSelectionText(EstadoFiltro p_estadoFiltro) =>
        p_estadoFiltro.Valores.Count(c => c.Seleccionado) == 1
            ? p_estadoFiltro.Valores.Count(c => c.Seleccionado) + " de " + p_estadoFiltro.Valores.Count + " " + p_estadoFiltro.Etiqueta
            : p_estadoFiltro.Valores.Count(c => c.Seleccionado) + " de " + p_estadoFiltro.Valores.Count + " " + p_estadoFiltro.Etiqueta.Pluralize();
    
    /// <summary>
    /// Only the name and the selected values are copied; the label and unselected values are left
    /// out.
    /// </summary>
    static IEnumerable<DatoFiltro> GeneraFiltrosParaFormatoColeccion(IEnumerable<EstadoFiltro> p_estadoFiltros) =>
        p_estadoFiltros
            .Where(c => c.Valores.Any(c => c.Seleccionado))
            .Select(c =>
            new DatoFiltro
            {
                Nombre = c.Nombre,
                Valores = c.Valores.Where(c => c.Seleccionado).Select(c => new DatoValorDeFiltro { Valor = c.Valor, Cantidad = c.Cantidad }).ToList()
            })
            .ToList();
    
    BusquedaDataGrid<T> PreSearchFunc(string? p_texto)
    {
        string? l_textoABuscar = p_texto?.ToLower();
    
        // A null text takes the first column that has no search yet; otherwise the labels are
        // compared in lower case, so "Estado" matches "estado".
        var l_columna = Columnas.FirstOrDefault(c => !estado.EstadoBusquedas.Any(b => b.NombreColumna == c.Nombre) && (c.Etiqueta.ToLower() == l_textoABuscar || l_textoABuscar == null));
        if (l_columna is not null)
            return new BusquedaDataGrid<T>() { DataGridColumn = l_columna };
    
    
        // Columns take precedence over a filter with the same label, and an exception is thrown
        // when neither a column nor a filter that is not yet added matches.
        var l_filtro = Filtros.FirstOrDefault(c => !estado.EstadoFiltros.Any(b => b.Nombre == c.Nombre) && (c.Etiqueta.ToLower() == l_textoABuscar || l_textoABuscar == null))
            ?? throw new Exception("No se ha encontrado filtro o valor");
    
        return new BusquedaDataGrid<T>() { DataGridFilter = l_filtro };
    
    }
    
    void TerminaOrdenacion()
    {
        estado.DireccionOrdenacion = SortDirection.None;
        estado.NombreColumnaOrdenacion = null;
    }

}
