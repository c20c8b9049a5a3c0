/*
 * Renders a two-pane column picker inside a MudBlazor card. The left pane lists each entry of
 * Columnas that is not in ColumnasVisibles, the right pane lists ColumnasVisibles in order, and a
 * middle column holds buttons that move every entry at once. Every click changes the
 * ColumnasVisibles list object in place, so that list is the only state; the hidden pane is
 * recomputed from it on each render. Callbacks are created with this component as receiver, so
 * ComponentBase re-renders after each click and both panes show the change.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Dalrazo.Blazor.Componentes;

/// <summary>
/// Builds its render tree by hand with RenderTreeBuilder. The integer sequence numbers are fixed
/// literals, unique per call site and rising in source order, so Blazor can diff renders; keep them
/// constant when editing.
/// </summary>
public class DalrazoTablaAccionColumnas<T> : ComponentBase
{
    /// <summary>
    /// SVG fragments passed as MudBlazor icon content for the chips and buttons below.
    /// </summary>
    private const string IconoFlechaDerecha = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 6L8.59 7.41 13.17 12l-4.58 4.59L10 18l6-6z\"/>";
    private const string IconoFlechaIzquierda = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.41 7.41L14 6l-6 6 6 6 1.41-1.41L10.83 12z\"/>";
    private const string IconoDobleFlecha = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><polygon points=\"15.5,5 11,5 16,12 11,19 15.5,19 20.5,12\"/><polygon points=\"8.5,5 4,5 9,12 4,19 8.5,19 13.5,12\"/></g></g>";
    private const string IconoBajar = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M7 10l5 5 5-5z\"/>";
    private const string IconoSubir = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M7 14l5-5 5 5z\"/>";

    /// <summary>
    /// Full set of columns the picker offers; only read, never changed here.
    /// </summary>
    [Parameter] public IEnumerable<InfoColumna<T>> Columnas { get; set; } = new List<InfoColumna<T>>();

    /// <summary>
    /// Ordered list of shown columns; handlers add, remove and reorder entries in this same
    /// instance, so whoever passed it sees the changes.
    /// </summary>
    [Parameter] public List<InfoColumna<T>> ColumnasVisibles { get; set; } = new List<InfoColumna<T>>();

    /// <summary>
    /// Lays out a 12-unit grid as 5 + 2 + 5: hidden pane, move-all buttons, visible pane. Each pane
    /// is a separate method passed as a RenderFragment.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCard>(0);
        builder.AddAttribute(1, "Class", "px-4");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(tarjeta =>
        {
            tarjeta.OpenComponent<MudGrid>(3);
            tarjeta.AddAttribute(4, "Justify", Justify.SpaceBetween);
            tarjeta.AddAttribute(5, "ChildContent", (RenderFragment)(rejilla =>
            {
                rejilla.OpenComponent<MudItem>(6);
                rejilla.AddAttribute(7, "xs", 5);
                rejilla.AddAttribute(8, "ChildContent", (RenderFragment)ConstruirOcultas);
                rejilla.CloseComponent();
                // Sequence numbers jump here because ConstruirOcultas uses 9–23; each helper owns
                // its own block of numbers.
                rejilla.AddMarkupContent(24, "\n        ");

                rejilla.OpenComponent<MudItem>(25);
                rejilla.AddAttribute(26, "xs", 2);
                rejilla.AddAttribute(27, "ChildContent", (RenderFragment)ConstruirBotonesCentrales);
                rejilla.CloseComponent();
                rejilla.AddMarkupContent(50, "\n        ");

                rejilla.OpenComponent<MudItem>(51);
                rejilla.AddAttribute(52, "xs", 5);
                rejilla.AddAttribute(53, "ChildContent", (RenderFragment)ConstruirVisibles);
                rejilla.CloseComponent();
            }));
            tarjeta.CloseComponent();
            tarjeta.AddMarkupContent(85, "\n    ");
            tarjeta.OpenComponent<MudCardActions>(86);
            tarjeta.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Left pane with a fixed 250px scrolling area listing the columns not yet shown.
    /// </summary>
    private void ConstruirOcultas(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(9);
        builder.AddAttribute(10, "Typo", Typo.h3);
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(texto => texto.AddContent(12, "Ocultas:")));
        builder.CloseComponent();
        builder.AddMarkupContent(13, "\n\n            ");

        builder.OpenComponent<MudPaper>(14);
        builder.AddAttribute(15, "Height", "250px");
        builder.AddAttribute(16, "Style", "overflow-y:auto; background-color:#00000022;");
        builder.AddAttribute(17, "ChildContent", (RenderFragment)(papel =>
        {
            // Membership uses List.Contains, so a column counts as visible by the list's equality
            // test; with no visible columns, every column of Columnas appears here.
            foreach (var column in Columnas.Where(c => !ColumnasVisibles.Contains(c)))
            {
                papel.OpenComponent<MudChip<string>>(18);
                papel.AddAttribute(19, "Style", "width: calc(100% - 10px)");
                papel.AddAttribute(20, "CloseIcon", IconoFlechaDerecha);
                // Clicking a hidden chip appends that column to the end of the visible order.
                papel.AddAttribute(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, e => ColumnasVisibles.Add(column)));
                papel.AddAttribute(22, "ChildContent", (RenderFragment)(chip => chip.AddContent(23, column.Etiqueta)));
                papel.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Middle column with two stacked buttons that act on all columns at once.
    /// </summary>
    private void ConstruirBotonesCentrales(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(28);
        builder.AddAttribute(29, "Justify", Justify.Center);
        builder.AddAttribute(30, "Style", "align-items:center;height:100%;text-align: center;");
        builder.AddAttribute(31, "ChildContent", (RenderFragment)(rejilla =>
        {
            rejilla.OpenComponent<MudItem>(32);
            rejilla.AddAttribute(33, "xs", 12);
            rejilla.AddAttribute(34, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudButton>(35);
                // Appends every still-hidden column in Columnas order, after the visible columns
                // already there.
                item.AddAttribute(36, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, e =>
                    ColumnasVisibles.AddRange(Columnas.Where(c => !ColumnasVisibles.Contains(c)))));
                item.AddAttribute(37, "ChildContent", (RenderFragment)(boton =>
                {
                    boton.OpenComponent<MudIcon>(38);
                    boton.AddAttribute(39, "Icon", IconoDobleFlecha);
                    boton.CloseComponent();
                }));
                item.CloseComponent();
            }));
            rejilla.CloseComponent();
            rejilla.AddMarkupContent(40, "\n                ");

            rejilla.OpenComponent<MudItem>(41);
            rejilla.AddAttribute(42, "xs", 12);
            rejilla.AddAttribute(43, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudButton>(44);
                // Method group bound directly: empties the visible list, so on re-render every
                // column moves back to the hidden pane.
                item.AddAttribute(45, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ColumnasVisibles.Clear));
                item.AddAttribute(46, "ChildContent", (RenderFragment)(boton =>
                {
                    boton.OpenComponent<MudIcon>(47);
                    // Same icon as the add-all button, turned 180 degrees by the style below to
                    // point the other way.
                    boton.AddAttribute(48, "Icon", IconoDobleFlecha);
                    boton.AddAttribute(49, "Style", "transform:rotate(180deg)");
                    boton.CloseComponent();
                }));
                item.CloseComponent();
            }));
            rejilla.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Right pane listing visible columns in display order, each with move-down and move-up
    /// buttons.
    /// </summary>
    private void ConstruirVisibles(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(54);
        builder.AddAttribute(55, "Typo", Typo.h3);
        builder.AddAttribute(56, "ChildContent", (RenderFragment)(texto => texto.AddContent(57, "Visibles:")));
        builder.CloseComponent();
        builder.AddMarkupContent(58, "\n            ");

        builder.OpenComponent<MudPaper>(59);
        builder.AddAttribute(60, "Height", "250px");
        builder.AddAttribute(61, "Style", "overflow-y: auto;background-color: #00000022;");
        builder.AddAttribute(62, "ChildContent", (RenderFragment)(papel =>
        {
            foreach (var column in ColumnasVisibles)
            {
                // Position read at render time and captured by the handlers below; they use this
                // value, not a fresh lookup when clicked.
                int index = ColumnasVisibles.IndexOf(column);

                papel.OpenComponent<MudChip<string>>(63);
                papel.AddAttribute(64, "Color", Color.Primary);
                papel.AddAttribute(65, "Style", "width:calc(100% - 10px)");
                papel.AddAttribute(66, "CloseIcon", IconoFlechaIzquierda);
                // Clicking the chip itself removes the column from the visible order, returning it
                // to the hidden pane.
                papel.AddAttribute(67, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, e => ColumnasVisibles.Remove(column)));
                papel.AddAttribute(68, "ChildContent", (RenderFragment)(chip =>
                {
                    chip.OpenComponent<MudButton>(69);
                    // The last entry cannot move down, so Insert(index + 1) never goes past the
                    // end of the list.
                    chip.AddAttribute(70, "Disabled", index == ColumnasVisibles.Count - 1);
                    chip.AddAttribute(71, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, e =>
                    {
                        // Remove then insert one slot later swaps with the next entry: [A,B,C],
                        // moving A (index 0) gives [B,C], then Insert(1, A) gives [B,A,C].
                        ColumnasVisibles.Remove(column);
                        ColumnasVisibles.Insert(index + 1, column);
                    }));
                    chip.AddAttribute(72, "ChildContent", (RenderFragment)(boton =>
                    {
                        boton.OpenComponent<MudIcon>(73);
                        boton.AddAttribute(74, "Icon", IconoBajar);
                        boton.CloseComponent();
                    }));
                    chip.CloseComponent();
                    chip.AddMarkupContent(75, "\n                        ");
                    chip.AddContent(76, column.Etiqueta);
                    chip.AddMarkupContent(77, "\n                        ");

                    chip.OpenComponent<MudButton>(78);
                    chip.AddAttribute(79, "Size", Size.Small);
                    // The first entry cannot move up, so index - 1 is never negative.
                    chip.AddAttribute(80, "Disabled", index == 0);
                    chip.AddAttribute(81, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, e =>
                    {
                        // Swaps with the previous entry: [A,B,C], moving B (index 1) gives [A,C],
                        // then Insert(0, B) gives [B,A,C].
                        ColumnasVisibles.Remove(column);
                        ColumnasVisibles.Insert(index - 1, column);
                    }));
                    chip.AddAttribute(82, "ChildContent", (RenderFragment)(boton =>
                    {
                        boton.OpenComponent<MudIcon>(83);
                        boton.AddAttribute(84, "Icon", IconoSubir);
                        boton.CloseComponent();
                    }));
                    chip.CloseComponent();
                }));
                papel.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }
}
