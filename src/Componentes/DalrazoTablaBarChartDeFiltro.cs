/*
 * Renders filter value counts as a MudBlazor bar chart, with one series per value. Each time
 * parameters arrive, OnParametersSetAsync rebuilds the series, the x-axis labels and the options
 * into fields, which BuildRenderTree then passes to MudChart. Values after the first ten are
 * summed into a single "Otros" bar.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Dalrazo.Blazor.Componentes;
public class DalrazoTablaBarChartDeFiltro<T> : ComponentBase
{
    [Parameter]
    public List<EstadoValorDeFiltro> Valores { get; set; } = new();

    List<ChartSeries> series = new();
    string[] etiquetasEjeX = new string[0];
    ChartOptions opciones = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "px-4");
        builder.OpenComponent<MudChart>(2);
        builder.AddAttribute(3, nameof(MudChart.ChartType), ChartType.Bar);
        builder.AddAttribute(4, nameof(MudChart.ChartSeries), series);
        builder.AddAttribute(5, nameof(MudChart.XAxisLabels), etiquetasEjeX);
        builder.AddAttribute(6, nameof(MudChart.Width), "100%");
        builder.AddAttribute(7, nameof(MudChart.Height), "350px");
        builder.AddAttribute(8, nameof(MudChart.ChartOptions), opciones);
        builder.AddAttribute(9, nameof(MudChart.Class), "p-4");
        builder.CloseComponent();
        builder.CloseElement();
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        // Input order is kept: for example, 13 values give the first 10 plus an "Otros" bar
        // holding the sum of the last 3.
        IEnumerable<EstadoValorDeFiltro> topValores =
            Valores.Count <= 10
            ? Valores
            : Valores.Take(10).Append(new EstadoValorDeFiltro { Valor = "Otros", Cantidad = Valores.Skip(10).Sum(d => d.Cantidad) });

        series = topValores
            .Select(d => new ChartSeries { Name = d.Valor ?? "-", Data = new double[] { d.Cantidad } })
            .ToList();

        // A single blank label is enough because every series has exactly one data point.
        etiquetasEjeX = new[] { "" };

        // The largest count is divided by ten until it is at most 10, so the tick step is a power
        // of ten. For example, 350 becomes 35 and then 3.5, giving a step of 100. With no values,
        // the maximum is 0 and the step stays 1.
        double maxValue = series.Count > 0 ? series.Max(c => c.Data.Max()) : 0;
        int subdivisionEjeX = 1;
        while (maxValue > 10)
        {
            maxValue /= 10;
            subdivisionEjeX *= 10;
        }

        opciones = new()
        {
            YAxisTicks = subdivisionEjeX,
            InterpolationOption = InterpolationOption.Straight
        };
    }
}
