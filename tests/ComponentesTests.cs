/*
 * Renders the layout, the menu, the loading icon, the column dialog and the filter bar chart in a
 * Contexto, where Modulo has registered the services. Each test then checks the markup, or checks
 * what the component changed in the objects it was given. Every test builds its own context and
 * disposes it with await using.
 */
using Bunit;
using Dalrazo.Blazor.Componentes;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Xunit;

namespace Dalrazo.Blazor.Tests;

public class ComponentesTests
{
    /// <summary>
    /// A new list is built on each call, so an Expanded flag set in one test never reaches another.
    /// The first group holds a group that holds a leaf, so links two levels deep are covered.
    /// </summary>
    static List<Menu.Elemento> Opciones() => new()
    {
        new Menu.Grupo
        {
            Titulo = "Grupo",
            Elementos = new() { new Menu.Grupo { Titulo = "Anidado", Elementos = new() { new Menu.Opcion { Titulo = "Hoja", Href = "hoja" } } } }
        },
        new Menu.Opcion { Titulo = "Inicio", Href = "/" },
    };

    [Fact]
    public async Task ElLayoutMuestraElCuerpoYElMenuYElBotonAbreElCajon()
    {
        await using var l_contexto = new Contexto();
        // Body is a plain RenderFragment writing known text, so the main content area can be
        // matched by that text.
        var l_layout = l_contexto.Render<BaseLayout>(p => p
            .Add(c => c.OpcionesDeMenu, Opciones())
            .Add(c => c.Body, (RenderFragment)(b => b.AddContent(0, "Cuerpo de la página"))));

        Assert.Contains("Cuerpo de la página", l_layout.Find(".mud-main-content").TextContent);
        // Find searches only the layout's own markup, so this shows the layout renders a popover
        // provider itself, apart from the one in Contexto.
        Assert.NotNull(l_layout.Find(".mud-popover-provider"));
        Assert.Contains("Inicio", l_layout.Find(".mud-drawer").TextContent);
        // The drawer starts closed, and the first app bar button opens it.
        Assert.Empty(l_layout.FindAll(".mud-drawer--open"));
        l_layout.Find(".mud-appbar button").Click();
        Assert.NotEmpty(l_layout.FindAll(".mud-drawer--open"));
    }

    [Fact]
    public async Task UnGrupoAnidadoMuestraSusEnlacesYGuardaSuEstado()
    {
        var l_opciones = Opciones();
        await using var l_contexto = new Contexto();
        var l_menu = l_contexto.Render<Menu>(p => p.Add(c => c.Elementos, l_opciones));

        // The leaf nested under two groups is still rendered as a link with its href.
        Assert.Equal("hoja", l_menu.Find("a[href='hoja']").GetAttribute("href"));
        l_menu.Find(".mud-nav-group button").Click();
        // The group header click is written back into the Grupo object of the caller's list, which
        // is why the test keeps l_opciones.
        Assert.True(((Menu.Grupo)l_opciones[0]).Expanded);
    }

    [Fact]
    public async Task ElIconoDeCargaEstaDentroDeSusClases()
    {
        await using var l_contexto = new Contexto();
        var l_icono = l_contexto.Render<LoadingIcon>();

        // The selector checks the nesting order of both wrapper classes around the circular
        // progress.
        Assert.NotNull(l_icono.Find(".loading-wrap > .loading-icon-wrap > .mud-progress-circular"));
    }

    [Fact]
    public async Task ElDialogoDeColumnasMueveMuestraYOcultaEnLaLista()
    {
        // Both lists hold the same InfoColumna objects. The dialog edits ColumnasVisibles in
        // place, and l_orden reads that list.
        var l_columnas = new[] { "A", "B", "C" }.Select(n => new InfoColumna<string> { Nombre = n, Etiqueta = n }).ToList();
        var l_visibles = l_columnas.ToList();
        await using var l_contexto = new Contexto();
        var l_dialogo = l_contexto.Render<DalrazoTablaAccionColumnas<string>>(p => p.Add(c => c.Columnas, l_columnas).Add(c => c.ColumnasVisibles, l_visibles));
        var l_orden = () => string.Concat(l_visibles.Select(c => c.Nombre));
        var l_chip = (string p_nombre) => l_dialogo.FindAll(".mud-chip").First(c => c.TextContent.Contains(p_nombre));

        // On chip A the first button moves it one place later (ABC to BAC). On chip C the second
        // button moves it one place earlier (BAC to BCA).
        l_chip("A").QuerySelectorAll("button")[0].Click();
        Assert.Equal("BAC", l_orden());
        l_chip("C").QuerySelectorAll("button")[1].Click();
        Assert.Equal("BCA", l_orden());
        // Clicking the chip body hides B. Clicking it again shows B and appends it at the end,
        // giving CAB, not its old place.
        l_chip("B").Click();
        Assert.Equal("CA", l_orden());
        l_chip("B").Click();
        Assert.Equal("CAB", l_orden());

        // The two buttons in the xs-2 grid item hide every column (index 1) and show them all
        // again in Columnas order (index 0).
        var l_boton = (int p_indice) => l_dialogo.FindAll(".mud-grid-item-xs-2 button")[p_indice];
        l_boton(1).Click();
        Assert.Equal("", l_orden());
        l_boton(0).Click();
        Assert.Equal("ABC", l_orden());
    }

    [Fact]
    public async Task ElGraficoAgrupaDesdeElUndecimoValorYEscalaElEje()
    {
        // Twelve values: V1 has 350, and Vi has i for i from 2 to 12.
        var l_valores = Enumerable.Range(1, 12).Select(i => new EstadoValorDeFiltro { Valor = "V" + i, Cantidad = i == 1 ? 350 : i }).ToList();
        await using var l_contexto = new Contexto();
        var l_grafico = l_contexto.Render<DalrazoTablaBarChartDeFiltro<string>>(p => p.Add(c => c.Valores, l_valores));

        var l_chart = l_grafico.FindComponent<MudChart>().Instance;
        // The first ten values get one series each. The eleventh series, "Otros", adds V11 and
        // V12: 11 + 12 = 23.
        Assert.Equal(11, l_chart.ChartSeries.Count);
        Assert.Equal("Otros", l_chart.ChartSeries[10].Name);
        Assert.Equal(23, l_chart.ChartSeries[10].Data[0]);
        // With the largest count at 350, the Y axis tick step comes out as 100.
        Assert.Equal(100, l_chart.ChartOptions.YAxisTicks);
    }
}
