/*
 * Column definition for the table: Nombre identifies the column in sort and search state, and
 * Etiqueta is shown and matched against search text. The selectors give the rendered content, the
 * raw value and the text for each row.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Dalrazo.Blazor.Componentes;

public class InfoColumna<T>
{
    public string Nombre { get; set; } = default!;

    public string Etiqueta { get; set; } = default!;

    public Func<T, RenderFragment> Contenido { get; set; } = default!;

    public Func<T, object> Valor { get; set; } = default!;

    public Func<T, string> ValorTexto { get; set; } = default!;

    public SortDirection OrdenacionInicial { get; set; }

    public bool VisibleInicial { get; set; } = true;
}
