/*
 * Drives DalrazoTabla<Fila> through its UI and its public methods against a CargaDeDatos callback
 * that serves pages of 25 rows and records each call's condition, ordering, page and page size.
 * The tests check how clicks, searches, filters and column choices turn into condition and
 * ordering text, such as "Nombre:contiene:7" or "Nombre:asc", and into calls to the row callbacks.
 * xUnit makes a new instance for each test, so the recorded calls and the filter lists start fresh
 * every time. Renderiza waits for the first page before any test acts.
 */
using Bunit;
using Dalrazo.Blazor.Componentes;
using Dalrazo.Core.Filtros;
using Microsoft.AspNetCore.Components.Web;
using Xunit;

namespace Dalrazo.Blazor.Tests;

public class DalrazoTablaTests
{
    public record Fila(string Nombre, string Ciudad);

    /// <summary>
    /// Being a record gives value equality, so Assert.Equal can compare a whole call at once.
    /// </summary>
    record Llamada(string Condicion, string Ordenacion, int Pagina, int Elementos);

    readonly List<Llamada> llamadas = new();
    /// <summary>
    /// Even rows are in Lugo (12 of them) and odd rows in Vigo (13), which matches the counts in
    /// ciudades.
    /// </summary>
    readonly List<Fila> filas = Enumerable.Range(1, 25).Select(i => new Fila("Fila" + i, i % 2 == 0 ? "Lugo" : "Vigo")).ToList();
    /// <summary>
    /// This list object is handed out in each response as the Ciudad filter's values, so items
    /// added to it appear in every later load.
    /// </summary>
    List<DatoValorDeFiltro> ciudades = new() { new() { Valor = "Lugo", Cantidad = 12 }, new() { Valor = "Vigo", Cantidad = 13 } };
    /// <summary>
    /// Extra filters are returned after Ciudad. The list is empty unless a test adds to it.
    /// </summary>
    readonly List<DatoFiltro> filtros = new();

    /// <summary>
    /// Pages are 1-based: page 2 with 10 items skips 10 rows and returns Fila11 to Fila20.
    /// </summary>
    Task<DatosTabla<Fila>> CargaDeDatos(Condicion p_condicion, Ordenacion p_ordenacion, int p_pagina, int p_elementos)
    {
        llamadas.Add(new(p_condicion.ToString(), p_ordenacion.ToString(), p_pagina, p_elementos));
        return Task.FromResult(new DatosTabla<Fila>
        {
            TotalElementos = filas.Count,
            Datos = filas.Skip((p_pagina - 1) * p_elementos).Take(p_elementos).ToList(),
            Filtros = filtros.Prepend(new() { Nombre = "Ciudad", Etiqueta = "Ciudad", Valores = ciudades }).ToList()
        });
    }

    static readonly List<InfoColumna<Fila>> columnas = new()
    {
        new() { Nombre = "Nombre", Etiqueta = "Nombre", ValorTexto = f => f.Nombre },
        new() { Nombre = "Ciudad", Etiqueta = "Ciudad", ValorTexto = f => f.Ciudad },
    };

    /// <summary>
    /// Reads the newest recorded call; Last throws if no call has been made yet.
    /// </summary>
    string UltimaCondicion => llamadas.Last().Condicion;

    /// <summary>
    /// p_mas adds parameters after the two that every test needs.
    /// </summary>
    IRenderedComponent<DalrazoTabla<Fila>> Renderiza(Contexto p_contexto, Action<ComponentParameterCollectionBuilder<DalrazoTabla<Fila>>>? p_mas = null)
    {
        var l_tabla = p_contexto.Render<DalrazoTabla<Fila>>(p =>
        {
            p.Add(c => c.Columnas, columnas).Add(c => c.CargaDeDatos, CargaDeDatos);
            p_mas?.Invoke(p);
        });
        // The trailing '<' keeps Fila10 to Fila19 from matching. The wait is needed because the
        // load completes after the first render.
        l_tabla.WaitForAssertion(() => Assert.Contains("Fila1<", l_tabla.Markup));
        return l_tabla;
    }

    /// <summary>
    /// The select's options are rendered by the context's popover provider, not inside the table,
    /// so they are searched in Popovers after clicking the input control.
    /// </summary>
    static void Selecciona(Contexto p_contexto, AngleSharp.Dom.IElement p_select, string p_texto)
    {
        p_select.QuerySelector(".mud-input-control")!.Click();
        p_contexto.Popovers.WaitForAssertion(() => p_contexto.Popovers.FindAll(".mud-list-item").First(i => i.TextContent.Trim() == p_texto).Click());
    }

    [Fact]
    public async Task PrimeraCargaMuestraLaPrimeraPaginaYElPaginadorPideLaSuya()
    {
        await using var l_contexto = new Contexto();
        var l_tabla = Renderiza(l_contexto);

        Assert.Contains("Fila10<", l_tabla.Markup);
        Assert.DoesNotContain("Fila11<", l_tabla.Markup);
        // The first load is page 1 of 10 rows with empty condition and ordering, and exactly one
        // call is made.
        Assert.Equal(new Llamada("", "", 1, 10), llamadas.Single());

        l_tabla.Find("button[aria-label='Next page']").Click();
        l_tabla.WaitForAssertion(() => Assert.Contains("Fila11<", l_tabla.Markup));
        Assert.Equal(new Llamada("", "", 2, 10), llamadas.Last());

        // Choosing 20 in the pager's select triggers a new load with 20 items.
        Selecciona(l_contexto, l_tabla.Find(".mud-table-pagination .mud-select"), "20");
        l_tabla.WaitForAssertion(() => Assert.Equal(20, llamadas.Last().Elementos));

        // A re-render keeps the chosen size, so the next page still asks for 20.
        l_tabla.Render();
        l_tabla.Find("button[aria-label='Next page']").Click();
        l_tabla.WaitForAssertion(() => Assert.Equal(new Llamada("", "", 2, 20), llamadas.Last()));
    }

    [Fact]
    public async Task LaCabeceraOrdenaAscendenteYDescendente()
    {
        await using var l_contexto = new Contexto();
        var l_tabla = Renderiza(l_contexto);

        // The first sort label belongs to Nombre: the first click asks for ascending order, the
        // second for descending.
        l_tabla.FindAll(".mud-table-sort-label")[0].Click();
        l_tabla.WaitForAssertion(() => Assert.Equal("Nombre:asc", llamadas.Last().Ordenacion));
        l_tabla.FindAll(".mud-table-sort-label")[0].Click();
        l_tabla.WaitForAssertion(() => Assert.Equal("Nombre:desc", llamadas.Last().Ordenacion));
    }

    [Fact]
    public async Task UnaBusquedaAnadeSuChipYSuClausula()
    {
        await using var l_contexto = new Contexto();
        var l_tabla = Renderiza(l_contexto, p => p.Add(c => c.Buscable, true));
        var l_campo = () => l_tabla.Find("input[placeholder^='Nueva busqueda']");

        // Empty text adds no search, so no new load is made.
        l_campo().Change("");
        Assert.Single(llamadas);

        // With no column chosen, the clause has an empty column name before ":contiene:".
        l_campo().Change("ana");
        l_tabla.WaitForAssertion(() => Assert.Equal(":contiene:ana", UltimaCondicion));
        Assert.Contains("La fila contiene 'ana'", l_tabla.Find(".mud-chip").TextContent);

        // Once Nombre is chosen in the first select, the next search adds a second clause, joined
        // to the first with ';'.
        Selecciona(l_contexto, l_tabla.FindAll(".mud-grid > .mud-select")[0], "Nombre");
        l_campo().Change("7");
        l_tabla.WaitForAssertion(() => Assert.Equal(":contiene:ana;Nombre:contiene:7", UltimaCondicion));

        // Unchecking the first chip drops its clause from the condition but keeps the chip.
        l_tabla.FindAll(".mud-chip input[type=checkbox]")[0].Change(false);
        l_tabla.WaitForAssertion(() => Assert.Equal("Nombre:contiene:7", UltimaCondicion));

        // Closing the second chip removes its clause. The condition is empty, and only the
        // disabled chip remains.
        l_tabla.FindAll(".mud-chip-close-button")[1].Click();
        l_tabla.WaitForAssertion(() => Assert.Equal("", UltimaCondicion));
        Assert.Single(l_tabla.FindAll(".mud-chip"));
    }

    [Fact]
    public async Task LosFiltrosDeLaRespuestaSeMarcanYLleganALaCarga()
    {
        // Five more cities give Ciudad seven values, so the drawer shows five until "Mostrar más"
        // is clicked.
        ciudades.AddRange(new[] { "Ourense", "Lalín", "Ferrol", "Boiro", "Noia" }.Select(c => new DatoValorDeFiltro { Valor = c, Cantidad = 1 }));
        await using var l_contexto = new Contexto();
        var l_tabla = Renderiza(l_contexto, p => p.Add(c => c.Filtrable, true).Add(c => c.Refrescable, true));

        // Awaiting ClickAsync lets the drawer finish opening before its checkboxes are counted.
        await l_tabla.FindAll("button").First(b => b.TextContent.Contains("Filtrar")).ClickAsync(new());
        var l_valores = () => l_tabla.FindAll(".mud-drawer .mud-checkbox");
        Assert.Equal(5, l_valores().Count);
        // Each value's label carries its count in parentheses.
        Assert.Contains("Lugo (12)", l_valores()[0].TextContent);
        await l_tabla.FindAll(".mud-drawer .mud-typography").First(t => t.TextContent == "Mostrar más").ClickAsync(new());
        Assert.Equal(7, l_valores().Count);

        // The first checkbox is Lugo, so the load gets "Ciudad:Lugo".
        l_tabla.Find(".mud-drawer input[type=checkbox]").Change(true);
        l_tabla.WaitForAssertion(() => Assert.Equal("Ciudad:Lugo", UltimaCondicion));
        l_tabla.FindAll("button").First(b => b.TextContent == "Refrescar").Click();
        // Three loads: the first page, the filter change and the refresh, which keeps the selected
        // filter.
        l_tabla.WaitForAssertion(() => Assert.Equal(3, llamadas.Count));
        Assert.Equal("Ciudad:Lugo", UltimaCondicion);

        l_tabla.Find(".mud-drawer .mud-expand-panel-header button").Click();
        // The panel header button opens a dialog whose chart has one legend item for each of the
        // seven values, fewer than the ten that come before any grouping.
        l_contexto.Dialogos.WaitForAssertion(() => Assert.Equal(7, l_contexto.Dialogos.FindAll(".mud-chart-legend-item").Count));
    }

    [Fact]
    public async Task UnaColumnaOcultaEnElDialogoDejaLaTabla()
    {
        await using var l_contexto = new Contexto();
        var l_tabla = Renderiza(l_contexto);

        // Acciones opens a menu in the popover provider. Columnas opens the column dialog in
        // Dialogos, where clicking the Ciudad chip hides that column.
        l_tabla.FindAll("button").First(b => b.TextContent == "Acciones").Click();
        l_contexto.Popovers.WaitForAssertion(() => l_contexto.Popovers.FindAll(".mud-list-item").First(i => i.TextContent == "Columnas").Click());
        var l_dialogos = l_contexto.Dialogos;
        l_dialogos.WaitForAssertion(() => l_dialogos.FindAll(".mud-chip").First(c => c.TextContent.Contains("Ciudad")).Click());
        l_dialogos.Find(".mud-button-close").Click();

        l_tabla.WaitForAssertion(() => Assert.DoesNotContain("Ciudad", l_tabla.Find("thead").TextContent));
        // Vigo appears only in Ciudad cells, so its absence shows the column is gone from the body
        // as well as the header.
        Assert.DoesNotContain("Vigo", l_tabla.Find("tbody").TextContent);
    }

    [Fact]
    public async Task LasAccionesDeFilaLlamanASusFunciones()
    {
        var l_hechos = new List<string>();
        await using var l_contexto = new Contexto();
        var l_tabla = Renderiza(l_contexto, p => p
            .Add(c => c.VerFila, f => { l_hechos.Add("ver " + f.Nombre); return Task.CompletedTask; })
            .Add(c => c.EditarFila, f => { l_hechos.Add("editar " + f.Nombre); return Task.CompletedTask; })
            .Add(c => c.CrearFila, () => { l_hechos.Add("crear"); return Task.CompletedTask; })
            .Add(c => c.ClickFila, a => { l_hechos.Add("click " + a.Item!.Nombre); return Task.CompletedTask; }));

        // These are the buttons of the second row (Fila2): index 0 calls VerFila, index 1 calls
        // EditarFila.
        var l_boton = (int p_indice) => l_tabla.FindAll("tbody tr")[1].QuerySelectorAll("button")[p_indice];
        // Click only starts the event; awaiting ClickAsync lets each handler finish first.
        await l_boton(0).ClickAsync(new());
        await l_boton(1).ClickAsync(new());
        await l_tabla.FindAll("button").First(b => b.TextContent.Contains("Nuevo")).ClickAsync(new());
        // Detail is the click count. A single click calls only ClickFila; a click with Detail 2
        // calls ClickFila and then VerFila.
        await l_tabla.FindAll("tbody tr")[0].ClickAsync(new MouseEventArgs { Detail = 1 });
        await l_tabla.FindAll("tbody tr")[0].ClickAsync(new MouseEventArgs { Detail = 2 });

        Assert.Equal(new[] { "ver Fila2", "editar Fila2", "crear", "click Fila1", "click Fila1", "ver Fila1" }, l_hechos);
    }

    [Fact]
    public async Task ElDobleClickEditaCuandoNoHayVer()
    {
        Fila? l_editada = null;
        await using var l_contexto = new Contexto();
        var l_tabla = Renderiza(l_contexto, p => p.Add(c => c.EditarFila, f => { l_editada = f; return Task.CompletedTask; }));

        // With no VerFila given, the double click on the third row goes to EditarFila.
        await l_tabla.FindAll("tbody tr")[2].ClickAsync(new MouseEventArgs { Detail = 2 });

        Assert.Equal("Fila3", l_editada?.Nombre);
    }

    [Fact]
    public async Task LasLlamadasPublicasCambianLaCarga()
    {
        await using var l_contexto = new Contexto();
        var l_tabla = Renderiza(l_contexto);

        // InvokeAsync runs the call on the renderer's dispatcher. RecargarDatos makes a second
        // load with the same state.
        await l_tabla.InvokeAsync(() => l_tabla.Instance.RecargarDatos());
        Assert.Equal(2, llamadas.Count);

        // A filter that the data starts offering only now, so it is not yet on the table.
        filtros.Add(new DatoFiltro { Nombre = "Provincia", Etiqueta = "Provincia", Valores = ciudades });
        await l_tabla.InvokeAsync(() => l_tabla.Instance.AnadeFiltro(filtros[0], new() { "Vigo" }));
        // Only the selected Provincia value is in the condition, since no Ciudad value is
        // selected.
        Assert.Equal("Provincia:Vigo", UltimaCondicion);
        l_tabla.Render();
        // After a re-render the drawer lists Ciudad's two values and then Provincia's, so index 3
        // is Provincia's Vigo.
        Assert.True(l_tabla.FindAll(".mud-drawer input[type=checkbox]")[3].HasAttribute("checked"));

        await l_tabla.InvokeAsync(() => l_tabla.Instance.AnadeBusqueda(columnas[0]));
        // The new search on Nombre has empty text and comes before the filter clause in the
        // condition.
        Assert.Equal("Nombre:contiene:;Provincia:Vigo", UltimaCondicion);
        l_tabla.Render();
        Assert.Contains("Nombre contiene", l_tabla.Find(".mud-chip").TextContent);
    }
}
