/*
 * Shows a paged, sortable MudBlazor table whose rows come from the caller's CargaDeDatos, with a
 * search bar, filter chips and a filter drawer on top. MudTable asks for data through
 * _CargarDatos. It compares the table's page and sort with the cached estado, builds a Condicion
 * and an Ordenacion from the searches and ticked filter values, and refetches only when something
 * changed or a reload was requested. The search, chip and filter handlers change estado and then
 * call RecargarDatos. That sets actualizarDatos and makes the table ask again, so every refetch
 * goes through that one path. After each load, the filter state is rebuilt from the returned
 * filters, keeping earlier selections by name and value.
 */
using Humanizer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Dalrazo.Core.Filtros;

namespace Dalrazo.Blazor.Componentes
{
    public partial class DalrazoTabla<T> : ComponentBase
    {
        #region Props
        /// <summary>
        /// Injected dialog service, used with a null-forgiving operator by the column and chart
        /// dialogs, so it must be registered for those buttons to work.
        /// </summary>
        [Inject]
        IDialogService? Dialogs { get; set; }

        /// <summary>
        /// When set, it adds the leading action column with an edit button. It is also the
        /// double-click fallback in _ClickFila when VerFila is null.
        /// </summary>
        [Parameter]
        public Func<T, Task>? EditarFila { get; set; }

        /// <summary>
        /// When set, it adds a view button to the action column. On a double click in _ClickFila it
        /// takes priority over EditarFila.
        /// </summary>
        [Parameter]
        public Func<T, Task>? VerFila { get; set; }

        /// <summary>
        /// Only when set does the toolbar show the "Nuevo" button, which calls it with no row.
        /// </summary>
        [Parameter]
        public Func<Task>? CrearFila { get; set; }

        /// <summary>
        /// Called on every row click before _ClickFila decides whether the click also opens the
        /// row.
        /// </summary>
        [Parameter]
        public Func<TableRowClickEventArgs<T>, Task>? ClickFila { get; set; }

        /// <summary>
        /// Receives the condition, the ordering, the 1-based page and the page size, and returns
        /// the rows, total count and filters. _CargarDatos calls it with a null-forgiving operator,
        /// so the table needs it set before its first load.
        /// </summary>
        [Parameter]
        public Func<Condicion, Ordenacion, int, int, Task<DatosTabla<T>>>? CargaDeDatos { get; set; }

        /// <summary>
        /// Every column the caller offers. Columns with VisibleInicial set are copied into
        /// columnasVisibles on each parameter set, and only those are rendered or offered for
        /// searching.
        /// </summary>
        [Parameter]
        public IEnumerable<InfoColumna<T>> Columnas { get; set; } = new List<InfoColumna<T>>();

        /// <summary>
        /// Only its count is read in this component, where a non-empty list shows the "Filtrar"
        /// button even when Filtrable is false.
        /// </summary>
        [Parameter]
        public IEnumerable<InfoFiltro<T>> Filtros { get; set; } = new List<InfoFiltro<T>>();

        /// <summary>
        /// Controls the "Columnas" entry of the Acciones menu. When this is false and Acciones is
        /// null, the whole menu is left out.
        /// </summary>
        [Parameter]
        public bool AccionColumnasDisponible { get; set; } = true;
        #endregion


        #region Variables
        /// <summary>
        /// Starts true so the table shows LoadingContent until the first load finishes.
        /// _CargarDatos sets it on entering a fetch and clears it after the filter state is
        /// rebuilt.
        /// </summary>
        bool cargando = true;
        /// <summary>
        /// Holds what must survive between loads: current page and size, sort column and direction,
        /// the list of searches, and the filter values with their ticks and expansion.
        /// </summary>
        EstadoTabla estado = new();
        /// <summary>
        /// Starts true so the first ServerData call fetches. RecargarDatos and any page, size or
        /// sort change set it, and a finished load clears it. While it is false, _CargarDatos
        /// returns the cached datos.
        /// </summary>
        bool actualizarDatos = true;
        #endregion


        #region Iconos
        /// <summary>
        /// Inner SVG markup, without an enclosing svg element, passed as icon strings to
        /// MudBlazor's Icon, StartIcon, AdornmentIcon and CloseIcon parameters.
        /// </summary>
        const string IconoBuscar = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";
        const string IconoFiltrar = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.96 10.29l-2.75 3.54-1.96-2.36L8.5 15h11l-3.54-4.71zM3 5H1v16c0 1.1.9 2 2 2h16v-2H3V5zm18-4H7c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h14c1.1 0 2-.9 2-2V3c0-1.1-.9-2-2-2zm0 16H7V3h14v14z\"/>";
        const string IconoEditar = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>";
        const string IconoCerrar = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 6.41L17.59 5 12 10.59 6.41 5 5 6.41 10.59 12 5 17.59 6.41 19 12 13.41 17.59 19 19 17.59 13.41 12z\"/>";
        const string IconoVer = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 4.5C7 4.5 2.73 7.61 1 12c1.73 4.39 6 7.5 11 7.5s9.27-3.11 11-7.5c-1.73-4.39-6-7.5-11-7.5zM12 17c-2.76 0-5-2.24-5-5s2.24-5 5-5 5 2.24 5 5-2.24 5-5 5zm0-8c-1.66 0-3 1.34-3 3s1.34 3 3 3 3-1.34 3-3-1.34-3-3-3z\"/>";
        const string IconoGrafico = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><rect height=\"11\" width=\"4\" x=\"4\" y=\"9\"/><rect height=\"7\" width=\"4\" x=\"16\" y=\"13\"/><rect height=\"16\" width=\"4\" x=\"10\" y=\"4\"/></g></g>";
        #endregion


        #region Render
        /// <summary>
        /// The integer passed with each call is a fixed sequence number that Blazor's diff uses to
        /// match frames between renders. Each call site keeps its own constant, so any new call
        /// needs a number not used elsewhere in this component.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");

            builder.OpenComponent<MudTable<T>>(2);
            builder.AddAttribute(3, "Dense", true);
            builder.AddAttribute(4, "Bordered", false);
            builder.AddAttribute(5, "Breakpoint", Breakpoint.SmAndDown);
            builder.AddAttribute(6, "Hover", true);
            builder.AddAttribute(7, "Striped", true);
            builder.AddAttribute(8, "FixedHeader", true);
            // MudTable calls this whenever it needs rows: first render, paging, sorting, or
            // ReloadServerData. The cancellation token is discarded, and all the work is done by
            // _CargarDatos.
            builder.AddAttribute(9, "ServerData", new Func<TableState, CancellationToken, Task<TableData<T>>>((p_estado, _) => _CargarDatos(p_estado)));
            builder.AddAttribute(10, "HorizontalScrollbar", true);
            // Reflects the field at render time. It shows the loading bar while a fetch started by
            // _CargarDatos is in progress.
            builder.AddAttribute(11, "Loading", cargando);
            builder.AddAttribute(12, "LoadingProgressColor", Color.Primary);
            // The size kept in estado: it starts at ElementosPorPaginaInicial and then follows the
            // pager, so a re-render keeps the user's choice.
            builder.AddAttribute(13, "RowsPerPage", estado.ElementosPagina);
            // Row clicks must not toggle selection, because they are handled by _ClickFila, which
            // may open the row on a double click.
            builder.AddAttribute(14, "SelectOnRowClick", false);
            builder.AddAttribute(15, "OnRowClick", EventCallback.Factory.Create<TableRowClickEventArgs<T>>(this, _ClickFila));
            // The toolbar, header and row templates are method groups cast to render fragments, so
            // they read the component's fields each time MudTable renders them.
            builder.AddAttribute(16, "ToolBarContent", (RenderFragment)RenderBarraHerramientas);
            builder.AddAttribute(107, "HeaderContent", (RenderFragment)RenderCabecera);
            builder.AddAttribute(117, "RowTemplate", (RenderFragment<T>)RenderFila);
            builder.AddAttribute(136, "NoRecordsContent", (RenderFragment)(b1 =>
            {
                b1.OpenComponent<MudText>(137);
                b1.AddAttribute(138, "ChildContent", (RenderFragment)(b2 => b2.AddContent(139, "No se ha encontrado ningún elemento")));
                b1.CloseComponent();
            }));
            builder.AddAttribute(140, "LoadingContent", (RenderFragment)(b1 =>
            {
                b1.OpenComponent<MudText>(141);
                b1.AddAttribute(142, "ChildContent", (RenderFragment)(b2 => b2.AddContent(143, "Cargando...")));
                b1.CloseComponent();
            }));
            builder.AddAttribute(144, "PagerContent", (RenderFragment)(b1 =>
            {
                b1.OpenComponent<MudTablePager>(145);
                // The page size options are copied to an array on every render and passed to the
                // pager.
                b1.AddAttribute(146, "PageSizeOptions", OpcionesDeElementosPorPagina.ToArray());
                b1.CloseComponent();
            }));
            // The only place tabla is assigned. RecargarDatos needs it, so that method can run
            // only after this table has rendered once.
            builder.AddComponentReferenceCapture(147, referencia => tabla = (MudTable<T>)referencia);
            builder.CloseComponent();

            // The drawer appears only once a load has returned at least one filter. The Filtrar
            // button can toggle filtrosAbiertos before that, but nothing opens until filters
            // exist.
            if (estado.EstadoFiltros.Count > 0)
            {
                RenderPanelFiltros(builder);
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Builds the toolbar in this order: search controls, Acciones menu, Filtrar, Refrescar, a
        /// spacer, Nuevo, and a full-width row of chips for the searches added so far.
        /// </summary>
        private void RenderBarraHerramientas(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudGrid>(17);
            builder.AddAttribute(18, "Justify", Justify.FlexStart);
            builder.AddAttribute(19, "Class", "px-4");
            builder.AddAttribute(20, "Style", "align-items: center;");
            builder.AddAttribute(21, "ChildContent", (RenderFragment)(b1 =>
            {
                // The three search controls are rendered together. The column and type chosen here
                // are read only when a new search text arrives in NuevaBusqueda.
                if (Buscable)
                {
                    //Columna sobre la que se busca
                    b1.OpenComponent<MudSelect<InfoColumna<T>>>(22);
                    // The select holds a single value, so the first item of the new selection is
                    // the chosen column. Choosing the null item sets columnaBusqueda to null,
                    // which means a whole-row search.
                    b1.AddAttribute(23, "SelectedValuesChanged", EventCallback.Factory.Create<IEnumerable<InfoColumna<T>>>(this, (IEnumerable<InfoColumna<T>> seleccion) =>
                    {
                        columnaBusqueda = seleccion.First();
                    }));
                    b1.AddAttribute(24, "Value", columnaBusqueda);
                    b1.AddAttribute(25, "Clearable", false);
                    b1.AddAttribute(26, "Class", "opcion-busqueda");
                    b1.AddAttribute(27, "Dense", true);
                    b1.AddAttribute(28, "Placeholder", "Toda la fila");
                    b1.AddAttribute(29, "FullWidth", false);
                    b1.AddAttribute(30, "ChildContent", (RenderFragment)(b2 =>
                    {
                        b2.OpenComponent<MudSelectItem<InfoColumna<T>>>(31);
                        // A null value stands for a search over the whole row. It becomes an empty
                        // column name in the condition and the label "La fila" on the chip.
                        b2.AddAttribute(32, "Value", (InfoColumna<T>?)null);
                        b2.AddAttribute(33, "Style", "border-bottom: 1px solid var(--mud-palette-divider);");
                        b2.AddAttribute(34, "ChildContent", (RenderFragment)(b3 => b3.AddContent(35, "Toda la fila")));
                        b2.CloseComponent();

                        // Only visible columns can be searched. A column hidden through the
                        // columns dialog stops being offered after the next render.
                        foreach (var columna in columnasVisibles)
                        {
                            b2.OpenComponent<MudSelectItem<InfoColumna<T>>>(36);
                            b2.AddAttribute(37, "Value", columna);
                            b2.AddAttribute(38, "ChildContent", (RenderFragment)(b3 => b3.AddContent(39, columna.Etiqueta)));
                            b2.CloseComponent();
                        }
                    }));
                    b1.CloseComponent();

                    //Tipo de busqueda
                    b1.OpenComponent<MudSelect<TipoBusqueda>>(41);
                    b1.AddAttribute(42, "SelectedValuesChanged", EventCallback.Factory.Create<IEnumerable<TipoBusqueda>>(this, (IEnumerable<TipoBusqueda> seleccion) =>
                    {
                        tipoBusqueda = seleccion.First();
                    }));
                    b1.AddAttribute(43, "Value", tipoBusqueda);
                    b1.AddAttribute(44, "Clearable", false);
                    b1.AddAttribute(45, "Class", "opcion-busqueda");
                    b1.AddAttribute(46, "Dense", true);
                    b1.AddAttribute(47, "ChildContent", (RenderFragment)(b2 =>
                    {
                        // Each TipoBusqueda value is shown through Humanizer, so the enum name is
                        // split into words; Contiene shows as "Contiene".
                        foreach (var tipo in TiposBusqueda)
                        {
                            b2.OpenComponent<MudSelectItem<TipoBusqueda>>(48);
                            b2.AddAttribute(49, "Value", tipo);
                            b2.AddAttribute(50, "ChildContent", (RenderFragment)(b3 => b3.AddContent(51, tipo.ToString().Humanize())));
                            b2.CloseComponent();
                        }
                    }));
                    b1.CloseComponent();

                    //Campo de busqueda
                    b1.OpenComponent<MudTextField<string>>(53);
                    // NuevaBusqueda receives each committed text, ignores empty text, and turns
                    // the rest into a new chip and a reload.
                    b1.AddAttribute(54, "ValueChanged", EventCallback.Factory.Create<string>(this, NuevaBusqueda));
                    // The placeholder names the selected column. With no column it reads only
                    // "Nueva busqueda".
                    b1.AddAttribute(55, "Placeholder", columnaBusqueda == null ? "Nueva busqueda" : "Nueva busqueda en " + columnaBusqueda.Etiqueta);
                    b1.AddAttribute(56, "Adornment", Adornment.None);
                    b1.AddAttribute(57, "AdornmentIcon", IconoBuscar);
                    b1.AddAttribute(58, "IconSize", Size.Medium);
                    b1.AddAttribute(59, "Class", "mt-0");
                    // Captured so NuevaBusqueda can clear the field after the search has been
                    // added.
                    b1.AddComponentReferenceCapture(60, referencia => campoBusqueda = (MudTextField<string>)referencia);
                    b1.CloseComponent();
                }

                // The menu holds the columns entry and the caller's Acciones, so it is hidden
                // entirely when neither is there.
                if (AccionColumnasDisponible || Acciones != null)
                {
                    b1.OpenComponent<MudMenu>(61);
                    b1.AddAttribute(62, "Label", "Acciones");
                    b1.AddAttribute(63, "ChildContent", (RenderFragment)(b2 =>
                    {
                        if (AccionColumnasDisponible)
                        {
                            b2.OpenComponent<MudMenuItem>(64);
                            b2.AddAttribute(65, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClickAccionColumnas));
                            b2.AddAttribute(66, "ChildContent", (RenderFragment)(b3 => b3.AddContent(67, "Columnas")));
                            b2.CloseComponent();
                        }
                        // The caller's Acciones fragment is rendered after the Columnas item
                        // inside the same menu.
                        b2.AddContent(224, Acciones);
                    }));
                    b1.CloseComponent();
                }

                // The button only flips filtrosAbiertos. Its callback is bound to this component,
                // so Blazor re-renders it and the drawer's Open attribute follows.
                if (Filtrable || Filtros.Count() > 0)
                {
                    b1.OpenComponent<MudButton>(68);
                    b1.AddAttribute(69, "ButtonType", ButtonType.Button);
                    b1.AddAttribute(70, "Variant", Variant.Outlined);
                    b1.AddAttribute(71, "Color", Color.Primary);
                    b1.AddAttribute(72, "StartIcon", IconoFiltrar);
                    b1.AddAttribute(73, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) =>
                    {
                        filtrosAbiertos = !filtrosAbiertos;
                    }));
                    b1.AddAttribute(74, "ChildContent", (RenderFragment)(b2 => b2.AddContent(75, "Filtrar")));
                    b1.CloseComponent();
                }

                // Refrescar forces a refetch with the current page, sort, searches and filters
                // through RecargarDatos.
                if (Refrescable)
                {
                    b1.OpenComponent<MudButton>(225);
                    b1.AddAttribute(226, "Variant", Variant.Outlined);
                    b1.AddAttribute(227, "Color", Color.Primary);
                    b1.AddAttribute(228, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RecargarDatos));
                    b1.AddAttribute(229, "ChildContent", (RenderFragment)(b2 => b2.AddContent(230, "Refrescar")));
                    b1.CloseComponent();
                }

                // Pushes the following Nuevo button to the right edge of the toolbar grid.
                b1.OpenComponent<MudSpacer>(76);
                b1.CloseComponent();

                if (CrearFila != null)
                {
                    b1.OpenComponent<MudButton>(77);
                    b1.AddAttribute(78, "ButtonType", ButtonType.Button);
                    b1.AddAttribute(79, "Variant", Variant.Filled);
                    b1.AddAttribute(80, "Color", Color.Primary);
                    b1.AddAttribute(81, "StartIcon", IconoEditar);
                    b1.AddAttribute(82, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CrearFila));
                    b1.AddAttribute(83, "ChildContent", (RenderFragment)(b2 => b2.AddContent(84, "Nuevo")));
                    b1.CloseComponent();
                }

                //Busquedas activas
                b1.OpenComponent<MudItem>(85);
                // xs 12 makes the chip container take a full grid row, so the chips wrap below the
                // controls.
                b1.AddAttribute(86, "xs", 12);
                b1.AddAttribute(87, "ChildContent", (RenderFragment)(b2 =>
                {
                    // Every stored search gets a chip, ticked or not. Unticked searches stay
                    // visible but CreaCondicion leaves them out of the query.
                    foreach (var estadoBusqueda in estado.EstadoBusquedas)
                    {
                        // A whole-row search has no column label, so the chip reads, for example,
                        // "La fila contiene 'ana'".
                        var etiqueta = estadoBusqueda.EtiquetaColumna ?? "La fila";

                        b2.OpenComponent<MudChip<string>>(88);
                        b2.AddAttribute(89, "CloseIcon", IconoCerrar);
                        // Closing a chip removes that exact search object from the list and
                        // reloads.
                        b2.AddAttribute(90, "OnClose", EventCallback.Factory.Create<MudChip<string>>(this, async (MudChip<string> chip) => await EliminarBusqueda(estadoBusqueda)));
                        b2.AddAttribute(91, "Variant", Variant.Outlined);
                        b2.AddAttribute(92, "Color", Color.Primary);
                        b2.AddAttribute(93, "ChildContent", (RenderFragment)(b3 =>
                        {
                            b3.OpenComponent<MudCheckBox<bool>>(94);
                            b3.AddAttribute(95, "Style", "margin:0");
                            // The checkbox shows Seleccionado and toggles it through
                            // ToggleBusqueda. It ignores the value the checkbox reports and flips
                            // the stored flag instead.
                            b3.AddAttribute(96, "Value", estadoBusqueda.Seleccionado);
                            b3.AddAttribute(97, "ValueChanged", EventCallback.Factory.Create<bool>(this, async (bool marcado) => await ToggleBusqueda(estadoBusqueda)));
                            b3.CloseComponent();

                            b3.OpenElement(99, "span");
                            b3.AddContent(101, etiqueta);
                            b3.AddContent(102, " ");
                            // The search type is humanized in lower case for the chip text, so a
                            // column search reads, for example, "Nombre contiene 'ana'".
                            b3.AddContent(103, estadoBusqueda.TipoBusqueda.ToString().Humanize(LetterCasing.LowerCase));
                            b3.AddContent(104, " '");
                            b3.AddContent(105, estadoBusqueda.Busqueda);
                            b3.AddContent(106, "'");
                            b3.CloseElement();
                        }));
                        b2.CloseComponent();
                    }
                }));
                b1.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the header cells in the same order as RenderFila builds the row cells. The two
        /// must stay aligned.
        /// </summary>
        private void RenderCabecera(RenderTreeBuilder builder)
        {
            // An empty header cell sits over the action column. It uses the same condition as
            // RenderFila so headers and cells line up.
            if (EditarFila != null || VerFila != null)
            {
                builder.OpenComponent<MudTh>(108);
                builder.CloseComponent();
            }

            foreach (var columna in columnasVisibles)
            {
                builder.OpenComponent<MudTh>(109);
                builder.AddAttribute(110, "ChildContent", (RenderFragment)(b1 =>
                {
                    // Each header is a sort label whose SortLabel is the column's Nombre. MudTable
                    // passes it back as TableState.SortLabel, which becomes the sort column sent
                    // to CargaDeDatos.
                    b1.OpenComponent<MudTableSortLabel<T>>(111);
                    b1.AddAttribute(112, "InitialDirection", columna.OrdenacionInicial);
                    b1.AddAttribute(113, "Enabled", true);
                    b1.AddAttribute(114, "SortLabel", columna.Nombre);
                    b1.AddAttribute(115, "ChildContent", (RenderFragment)(b2 => b2.AddContent(116, columna.Etiqueta)));
                    b1.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Returns a fragment per row. The row object is captured by the button callbacks, so each
        /// button acts on its own row.
        /// </summary>
        private RenderFragment RenderFila(T fila) => builder =>
        {
            if (EditarFila != null || VerFila != null)
            {
                builder.OpenComponent<MudTd>(118);
                builder.AddAttribute(119, "ChildContent", (RenderFragment)(b1 =>
                {
                    if (VerFila != null)
                    {
                        b1.OpenComponent<MudButton>(120);
                        // The view button awaits VerFila for this row. It does not touch the table
                        // state, so any reload is up to the caller.
                        b1.AddAttribute(121, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async (MouseEventArgs e) => await VerFila!(fila)));
                        b1.AddAttribute(122, "ChildContent", (RenderFragment)(b2 =>
                        {
                            b2.OpenComponent<MudIcon>(123);
                            b2.AddAttribute(124, "Color", Color.Primary);
                            b2.AddAttribute(125, "Icon", IconoVer);
                            b2.CloseComponent();
                        }));
                        b1.CloseComponent();
                    }

                    if (EditarFila != null)
                    {
                        b1.OpenComponent<MudButton>(126);
                        b1.AddAttribute(127, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async (MouseEventArgs e) => await EditarFila!(fila)));
                        b1.AddAttribute(128, "ChildContent", (RenderFragment)(b2 =>
                        {
                            b2.OpenComponent<MudIcon>(129);
                            b2.AddAttribute(130, "Color", Color.Primary);
                            b2.AddAttribute(131, "Icon", IconoEditar);
                            b2.CloseComponent();
                        }));
                        b1.CloseComponent();
                    }
                }));
                builder.CloseComponent();
            }

            foreach (var columna in columnasVisibles)
            {
                builder.OpenComponent<MudTd>(132);
                // DataLabel gives the column name to MudTable's stacked layout, used below the
                // Breakpoint set on the table.
                builder.AddAttribute(133, "DataLabel", columna.Nombre);
                // Cell text comes from the column's ValorTexto applied to this row.
                builder.AddAttribute(134, "ChildContent", (RenderFragment)(b1 => b1.AddContent(135, columna.ValorTexto(fila))));
                builder.CloseComponent();
            }
        };

        /// <summary>
        /// Builds the right-hand drawer with one expansion panel per filter from the last load.
        /// Each panel has a chart button, a title, and the filter's values as checkboxes.
        /// </summary>
        private void RenderPanelFiltros(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDrawer>(148);
            builder.AddAttribute(149, "Overlay", false);
            builder.AddAttribute(150, "Elevation", 1);
            builder.AddAttribute(151, "Variant", DrawerVariant.Temporary);
            builder.AddAttribute(152, "Anchor", Anchor.Right);
            builder.AddAttribute(153, "Style", " font-size: 0.8em;");
            // Open is bound to filtrosAbiertos, and OpenChanged writes back when the drawer closes
            // itself, so the field and the drawer stay in step.
            builder.AddAttribute(154, "Open", filtrosAbiertos);
            builder.AddAttribute(155, "OpenChanged", EventCallback.Factory.Create<bool>(this, (bool abierto) =>
            {
                filtrosAbiertos = abierto;
            }));
            builder.AddAttribute(156, "ChildContent", (RenderFragment)(b1 =>
            {
                b1.OpenComponent<MudIcon>(157);
                // The close icon toggles the same field as the Filtrar button. Since the drawer is
                // open when the icon is visible, this closes it.
                b1.AddAttribute(158, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) =>
                {
                    filtrosAbiertos = !filtrosAbiertos;
                }));
                b1.AddAttribute(159, "Icon", IconoCerrar);
                b1.AddAttribute(160, "Style", " position: absolute; right: 0.5rem; top: 0.5rem; cursor:pointer;");
                b1.CloseComponent();

                b1.OpenComponent<MudDrawerHeader>(162);
                b1.AddAttribute(163, "ChildContent", (RenderFragment)(b2 =>
                {
                    b2.OpenComponent<MudText>(164);
                    b2.AddAttribute(165, "Typo", Typo.h2);
                    b2.AddAttribute(166, "ChildContent", (RenderFragment)(b3 => b3.AddContent(167, "Filtros")));
                    b2.CloseComponent();
                }));
                b1.CloseComponent();

                b1.OpenComponent<MudDrawerContainer>(169);
                b1.AddAttribute(170, "Class", "px-2");
                b1.AddAttribute(171, "ChildContent", (RenderFragment)(b2 =>
                {
                    // Each filter gets its own MudExpansionPanels with one panel, expanded on
                    // first render.
                    foreach (var v_filtro in estado.EstadoFiltros)
                    {
                        b2.OpenComponent<MudExpansionPanels>(172);
                        b2.AddAttribute(173, "Outlined", false);
                        b2.AddAttribute(174, "Elevation", 0);
                        b2.AddAttribute(175, "ChildContent", (RenderFragment)(b3 =>
                        {
                            b3.OpenComponent<MudExpansionPanel>(176);
                            b3.AddAttribute(177, "Expanded", true);
                            b3.AddAttribute(178, "Style", "background:transparent;");
                            b3.AddAttribute(179, "TitleContent", (RenderFragment)(b4 =>
                            {
                                b4.OpenComponent<MudButton>(180);
                                b4.AddAttribute(181, "Class", "ml-auto");
                                // Opens a dialog with a bar chart of this filter's values and
                                // counts. It reads the current estado filter object, so the counts
                                // are those of the last load.
                                b4.AddAttribute(182, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async (MouseEventArgs e) => await AbrirBarChartDeFiltro(v_filtro)));
                                b4.AddAttribute(183, "ChildContent", (RenderFragment)(b5 =>
                                {
                                    b5.OpenComponent<MudIcon>(184);
                                    b5.AddAttribute(185, "Icon", IconoGrafico);
                                    b5.CloseComponent();
                                }));
                                b4.CloseComponent();

                                b4.OpenComponent<MudText>(187);
                                b4.AddAttribute(188, "Inline", true);
                                b4.AddAttribute(189, "Typo", Typo.h3);
                                b4.AddAttribute(190, "ChildContent", (RenderFragment)(b5 => b5.AddContent(191, v_filtro.Etiqueta)));
                                b4.CloseComponent();
                            }));
                            // Values are rendered by RenderValoresDeFiltro, which applies the
                            // five-value limit while the filter is collapsed.
                            b3.AddAttribute(192, "ChildContent", (RenderFragment)(b4 => RenderValoresDeFiltro(b4, v_filtro)));
                            b3.CloseComponent();
                        }));
                        b2.CloseComponent();
                    }
                }));
                b1.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// With eight values and Expandido false, values 1 to 5 are drawn. On the sixth the counter
        /// is 5, so "Mostrar más" is added and the loop stops. With Expandido true, all eight are
        /// drawn, the counter ends at 8, and "Mostrar menos" follows.
        /// </summary>
        private void RenderValoresDeFiltro(RenderTreeBuilder builder, EstadoFiltro p_filtro)
        {
            //Sin expandir solo se muestran los cinco primeros valores
            int mostrados = 0;

            foreach (var v_valor in p_filtro.Valores)
            {
                // The limit check runs before drawing, so it triggers only when a sixth value
                // exists. A filter with exactly five values shows no link.
                if (mostrados == 5 && !p_filtro.Expandido)
                {
                    builder.OpenComponent<MudText>(193);
                    builder.AddAttribute(194, "Inline", false);
                    builder.AddAttribute(195, "Typo", Typo.h5);
                    builder.AddAttribute(196, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) =>
                    {
                        // The callback is bound to this component, so Blazor re-renders it after
                        // the flag changes and the full list appears. No reload is involved.
                        p_filtro.Expandido = true;
                    }));
                    builder.AddAttribute(197, "Style", "cursor:pointer;");
                    builder.AddAttribute(198, "ChildContent", (RenderFragment)(b1 => b1.AddContent(199, "Mostrar más")));
                    builder.CloseComponent();
                    break;
                }

                builder.OpenElement(200, "div");
                builder.OpenComponent<MudCheckBox<bool>>(202);
                builder.AddAttribute(203, "Color", Color.Inherit);
                builder.AddAttribute(204, "Dense", true);
                builder.AddAttribute(205, "Value", v_valor.Seleccionado);
                // Ticking a value toggles its Seleccionado and reloads. The new Condicion then
                // includes or drops that value.
                builder.AddAttribute(206, "ValueChanged", EventCallback.Factory.Create<bool>(this, async (bool marcado) => await ToggleFiltros(v_valor)));
                builder.AddAttribute(207, "ChildContent", (RenderFragment)(b1 =>
                {
                    b1.AddContent(208, v_valor.Valor);
                    b1.AddContent(209, " ");
                    b1.OpenComponent<MudText>(210);
                    b1.AddAttribute(211, "Inline", true);
                    b1.AddAttribute(212, "Typo", Typo.h5);
                    b1.AddAttribute(213, "ChildContent", (RenderFragment)(b2 =>
                    {
                        b2.AddContent(214, "(");
                        // The count comes from the last load and is shown in brackets after the
                        // value.
                        b2.AddContent(215, v_valor.Cantidad);
                        b2.AddContent(216, ")");
                    }));
                    b1.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();

                mostrados++;
            }

            // The collapse link appears only when more than five values were drawn, so a short
            // filter never shows it, even if it was marked expanded.
            if (mostrados > 5 && p_filtro.Expandido)
            {
                builder.OpenComponent<MudText>(217);
                builder.AddAttribute(218, "Inline", false);
                builder.AddAttribute(219, "Typo", Typo.h5);
                builder.AddAttribute(220, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) =>
                {
                    p_filtro.Expandido = false;
                }));
                builder.AddAttribute(221, "Style", "cursor:pointer;");
                builder.AddAttribute(222, "ChildContent", (RenderFragment)(b1 => b1.AddContent(223, "Mostrar menos")));
                builder.CloseComponent();
            }
        }
        #endregion


        #region Metodos de accion
        /// <summary>
        /// Public reload for callers and the internal handlers. Setting actualizarDatos makes
        /// _CargarDatos refetch even though page and sort have not changed.
        /// </summary>
        public async Task RecargarDatos()
        {
            actualizarDatos = true;

            // ReloadServerData makes MudTable call ServerData again, which leads back into
            // _CargarDatos.
            await tabla!.ReloadServerData();
        }
        #endregion


        #region LifeCycle
        protected async override Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        protected async override Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            // Rebuilt on every parameter set from VisibleInicial, so each time the parent passes
            // parameters the visible list returns to the initial set.
            columnasVisibles = Columnas.Where(c => c.VisibleInicial).ToList();
        }
        #endregion


        #region Eventos
        /// <summary>
        /// Clauses joined by ";": a selected search is "columna:tipo:texto" (column name, empty for a
        /// whole-row search; the TipoBusqueda name in lower case; the text), and a filter with ticked
        /// values is "filtro:valor1|valor2". For example "Nombre:contiene:ana;Ciudad:Lugo|Vigo".
        /// </summary>
        private Condicion CreaCondicion()
        {
            // Only ticked searches contribute clauses. A search with no column gives an empty name
            // before the first colon, as in ":contiene:ana".
            var l_busquedas = estado.EstadoBusquedas
                .Where(b => b.Seleccionado)
                .Select(b => b.NombreColumna + ":" + b.TipoBusqueda.ToString().ToLower() + ":" + b.Busqueda);
            // A filter contributes a clause only when at least one of its values is ticked. Its
            // values are joined with "|" in their order in Valores.
            var l_filtros = estado.EstadoFiltros
                .Where(f => f.Valores.Any(v => v.Seleccionado))
                .Select(f => f.Nombre + ":" + string.Join("|", f.Valores.Where(v => v.Seleccionado).Select(v => v.Valor)));

            // Search clauses come before filter clauses. With nothing selected the string passed
            // to Condicion.Crea is empty.
            return Condicion.Crea(string.Join(";", l_busquedas.Concat(l_filtros)));
        }

        /// <summary>
        /// Turns the stored sort into "columna:asc" or "columna:desc". Sorting by Nombre
        /// descending, for example, gives "Nombre:desc".
        /// </summary>
        private Ordenacion CreaOrdenacion()
        {
            // Both a column name and a direction are needed. A column with SortDirection.None, as
            // after a third click on a label, yields no sort.
            if (!string.IsNullOrEmpty(estado.NombreColumnaOrdenacion) && estado.DireccionOrdenacion != SortDirection.None)
            {
                return Ordenacion.Crea(estado.NombreColumnaOrdenacion + ":" + (estado.DireccionOrdenacion == SortDirection.Ascending ? "asc" : "desc"));
            }

            // With no sort column or direction, an empty string is passed to Ordenacion.Crea.
            return Ordenacion.Crea("");
        }

        /// <summary>
        /// Called by MudTable for every data request. It records paging and sort in estado, fetches
        /// only when needed, rebuilds the filter state from the answer, and returns the cached
        /// rows.
        /// </summary>
        private async Task<TableData<T>> _CargarDatos(TableState p_estado)
        {
            // MudTable pages are 0-based and estado.Pagina is 1-based. Page 2 of the table is
            // stored and sent as 3, so the +1 must stay on both sides of the comparison.
            if (estado.Pagina != p_estado.Page + 1 ||
                estado.ElementosPagina != p_estado.PageSize ||
                estado.NombreColumnaOrdenacion != p_estado.SortLabel ||
                estado.DireccionOrdenacion != p_estado.SortDirection)
            {
                // Any change in page, size or sort is copied into estado and forces a refetch.
                // Otherwise, only RecargarDatos can force one.
                estado.Pagina = p_estado.Page + 1;
                estado.ElementosPagina = p_estado.PageSize;
                estado.NombreColumnaOrdenacion = p_estado.SortLabel;
                estado.DireccionOrdenacion = p_estado.SortDirection;
                actualizarDatos = true;
            }

            // When nothing changed and no reload was requested, no fetch happens and the previous
            // datos is returned again.
            if (actualizarDatos)
            {
                // Set before the fetch, but the Loading attribute only changes when the table
                // re-renders.
                cargando = true;

                //parametros para la carga de datos
                var condicion = CreaCondicion();

                // Both parameters are built from estado at fetch time, so a search added just
                // before RecargarDatos is already included.
                var ordenacion = CreaOrdenacion();

                //Cargando datos
                datos = await CargaDeDatos!(
                    condicion,
                    ordenacion,
                    estado.Pagina,
                    estado.ElementosPagina);

                //Mantenemos las opciones de filtro seleccionando, y su estado de expansion
                var estadoFiltrosAnterior = estado.EstadoFiltros;

                // The filter state is replaced with fresh objects holding the new values and
                // counts. Ticks and expansion are then copied over from the previous state.
                estado.EstadoFiltros = datos.Filtros.Select(f => new EstadoFiltro
                {
                    Nombre = f.Nombre,
                    Etiqueta = f.Etiqueta,
                    Valores = f.Valores.Select(v => new EstadoValorDeFiltro
                    {
                        Valor = v.Valor,
                        Cantidad = v.Cantidad,
                    }).ToList(),
                }).ToList();

                // Old and new filters are matched by Nombre, and values by Valor. A ticked value
                // missing from the new answer loses its tick, so the next Condicion no longer
                // carries it.
                foreach (var v_filtroAnterior in estadoFiltrosAnterior)
                {
                    var v_filtro = estado.EstadoFiltros.FirstOrDefault(f => f.Nombre == v_filtroAnterior.Nombre);

                    if (v_filtro != null)
                    {
                        if (v_filtroAnterior.Expandido)
                        {
                            // Expansion only carries forward as true. A new filter object already
                            // starts unexpanded.
                            v_filtro.Expandido = true;
                        }
                        foreach (var v_valorAnterior in v_filtroAnterior.Valores)
                        {
                            if (v_valorAnterior.Seleccionado)
                            {
                                // Duplicates are not merged. If the new answer repeats a value,
                                // only the first match gets the tick.
                                var v_valor = v_filtro.Valores.FirstOrDefault(v => v.Valor == v_valorAnterior.Valor);

                                if (v_valor != null)
                                {
                                    v_valor.Seleccionado = true;
                                }
                            }
                        }
                    }
                }

                // Both flags are cleared only after a fetch finishes. If CargaDeDatos throws, they
                // stay set and the next request tries again.
                cargando = false;
                actualizarDatos = false;
            }

            // Built from the cached datos on every call, including calls that did not fetch.
            // TotalItems lets the pager count pages.
            return new TableData<T>()
            {
                Items = datos!.Datos,
                TotalItems = datos.TotalElementos,
            };
        }

        /// <summary>
        /// Forwards every row click to ClickFila, then opens the row on a double click, with
        /// VerFila taking priority over EditarFila.
        /// </summary>
        private async Task _ClickFila(TableRowClickEventArgs<T> p_args)
        {
            if (ClickFila != null)
            {
                await ClickFila(p_args);
            }

            // Detail is the browser's click count. A count of 1 stops here, so a double click
            // (Detail 2) goes on to open the row.
            if (p_args.MouseEventArgs.Detail == 1)
            {
                return;
            }

            // VerFila wins when both callbacks are set. With neither set, a double click does
            // nothing beyond ClickFila.
            if (VerFila != null)
            {
                await VerFila(p_args.Item);
            }
            else if (EditarFila != null)
            {
                await EditarFila(p_args.Item);
            }
        }

        /// <summary>
        /// Turns committed search text into a new search, using the column and type chosen at that
        /// moment, then reloads and empties the field.
        /// </summary>
        private async Task NuevaBusqueda(string p_busqueda)
        {
            // Empty text, including the empty value sent when the field is cleared below, is
            // ignored, so clearing does not add a search or loop.
            if (string.IsNullOrEmpty(p_busqueda))
            {
                return;
            }

            //Añadimos a la lista de estados de busqueda
            estado.EstadoBusquedas.Add(new EstadoBusqueda
            {
                EtiquetaColumna = columnaBusqueda?.Etiqueta,
                NombreColumna = columnaBusqueda?.Nombre,
                Busqueda = p_busqueda,
                TipoBusqueda = tipoBusqueda,
            });

            // The reload runs before the field is cleared, so the new search is already part of
            // the fetched data.
            await RecargarDatos();

            // The field is cleared after a short delay. The handler waits for it on the renderer's
            // dispatcher, so a failure reaches the renderer instead of a discarded task.
            await Task.Delay(10);

            // Clear empties the field. The empty value it may report back is dropped by the check
            // at the top of this method.
            await campoBusqueda!.Clear();
        }

        private async Task EliminarBusqueda(EstadoBusqueda p_estadoBusqueda)
        {
            // Removal is by reference, so two searches with the same text stay independent chips.
            estado.EstadoBusquedas.Remove(p_estadoBusqueda);

            await RecargarDatos();
        }

        private async Task ToggleBusqueda(EstadoBusqueda p_estadoBusqueda)
        {
            // Flips the tick and reloads. CreaCondicion then includes or excludes the search while
            // its chip stays in place.
            p_estadoBusqueda.Seleccionado = !p_estadoBusqueda.Seleccionado;

            await RecargarDatos();
        }

        private async Task ToggleFiltros(EstadoValorDeFiltro p_estadoValorDeFiltro)
        {
            // Flips one filter value's tick and reloads. The tick survives the reload through the
            // carry-over in _CargarDatos.
            p_estadoValorDeFiltro.Seleccionado = !p_estadoValorDeFiltro.Seleccionado;

            await RecargarDatos();
        }

        /// <summary>
        /// Set by the reference capture in the toolbar. It stays null when the search controls are
        /// not rendered.
        /// </summary>
        MudTextField<string>? campoBusqueda;
        MudTable<T>? tabla;
        /// <summary>
        /// The search type used for new searches starts as Contiene.
        /// </summary>
        TipoBusqueda tipoBusqueda = TipoBusqueda.Contiene;
        /// <summary>
        /// Null means whole-row search, which is both the start state and the value of the "Toda la
        /// fila" item.
        /// </summary>
        InfoColumna<T>? columnaBusqueda;

        /// <summary>
        /// Opens the column chooser with the full column list and the current visible list, then
        /// waits for it to close. The dialog result is not read.
        /// </summary>
        private async Task ClickAccionColumnas()
        {
            var parameters = new DialogParameters();
            parameters.Add("Columnas", Columnas);
            parameters.Add("ColumnasVisibles", columnasVisibles);

            // Titled "Elegir columnas", with a close button and medium maximum width.
            var dialog = Dialogs!.Show<DalrazoTablaAccionColumnas<T>>("Elegir columnas", parameters, new DialogOptions()
            {
                CloseButton = true,
                MaxWidth = MaxWidth.Medium,
            });
            await dialog.Result;
        }


        /// <summary>
        /// Drawer open state, flipped by the Filtrar button and the close icon and set by the
        /// drawer's OpenChanged.
        /// </summary>
        bool filtrosAbiertos = false;
        private async Task AbrirBarChartDeFiltro(EstadoFiltro p_estadoFiltro)
        {
            var parameters = new DialogParameters();
            // Only the value list, with its counts and ticks, is passed to the chart dialog. The
            // filter's label becomes the dialog title.
            parameters.Add("Valores", p_estadoFiltro.Valores);

            var dialog = Dialogs!.Show<DalrazoTablaBarChartDeFiltro<T>>(p_estadoFiltro.Etiqueta, parameters, new DialogOptions()
            {
                CloseButton = true,
                MaxWidth = MaxWidth.Medium,
            });
            // Awaiting Result keeps the handler pending until the dialog closes. Its outcome is
            // ignored.
            await dialog.Result;

        }
        #endregion

        /// <summary>
        /// Null until the first OnParametersSetAsync fills it. Rendering reads it before any data
        /// arrives, and that ordering relies on parameters being set first.
        /// </summary>
        List<InfoColumna<T>> columnasVisibles = null!;
        /// <summary>
        /// Holds the last answer from CargaDeDatos. _CargarDatos returns it unchanged when no page,
        /// sort or reload change calls for a new fetch.
        /// </summary>
        DatosTabla<T>? datos; //usado para cachear los datos
    }
}
