/*
 * Backs a Conway operator editor: the user picks a seed solid from a few library categories and
 * builds an operator expression whose tokens are shown as editable rows. The operator string is
 * the single source of truth: each edit method tokenizes it, changes the token list, composes it
 * back and assigns OperatorString, whose setter rebuilds the rows and re-evaluates. Row numbers
 * are token indexes, so rows and tokens stay aligned because both come from the same string.
 * Evaluation runs in a static Build step, and then Apply stores the result and raises
 * PreviewChanged. A category change rebuilds the seed names and resets the seed, and a seed change
 * rebuilds the seed before recomputing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Forms;
using PolyhedraCommon;
using PolyhedraCommon.Geometry.Conway;
using PolyhedraCommon.Library;
using Rhino.Geometry;
using Rhino.UI;

namespace RhinoPolyhedra.Commands
{
    /// <summary>
    /// Conway workbench model. Holds the explicit Conway operator sequence the
    /// user composes from the palette: operators are applied to the seed in
    /// order. Rows can be moved up, moved down, moved to a gap or reversed,
    /// which re-orders the geometric result. Every change re-evaluates and
    /// pushes a preview through <see cref="PreviewChanged"/>.
    /// </summary>
    internal class ConwayViewModel : ViewModel
    {
        /// <summary>
        /// Carries the Rhino mesh of a successful evaluation to PreviewChanged subscribers.
        /// </summary>
        internal class PreviewChangedEventArgs : EventArgs
        {
            public PreviewChangedEventArgs(Mesh mesh)
            {
                Mesh = mesh;
            }
            public Mesh Mesh { get; }
        }

        internal delegate void PreviewChangedHandler(PreviewChangedEventArgs args);

        public PreviewChangedHandler PreviewChanged;

        /// <summary>
        /// The operators offered by the palette, in registry order, with the
        /// operator symbol and its name.
        /// </summary>
        public static readonly ConwayOperatorItem[] Palette = BuildPalette();

        /// <summary>
        /// One palette item per registry operator, with its symbol and name and blank parameter
        /// columns, since palette entries carry no arguments.
        /// </summary>
        private static ConwayOperatorItem[] BuildPalette()
        {
            List<ConwayOperatorItem> items = new List<ConwayOperatorItem>();
            foreach (ConwayOperatorInfo info in ConwayRegistry.Operators)
            {
                items.Add(new ConwayOperatorItem(info.Symbol, info.Name, string.Empty, string.Empty, string.Empty));
            }

            return items.ToArray();
        }

        // Library categories that may serve as Conway seeds.
        private static readonly string[] AllowedCategories =
        {
            "Archimedean Solids",
            "Catalan Solids",
            "Johnson Solids",
            "Platonic Solids",
            "Prisms Antiprisms"
        };

        /// <summary>
        /// Category and seed lookups in the constructor, RebuildSeedNames and the Categories filter
        /// all read this shared table.
        /// </summary>
        private readonly PolyhedronTable m_table = PolyhedronTable.ThePolyhedronTable;

        // True while programmatically rewriting the list/operator string, so a
        // property-changed echo does not loop back into another recomputation.
        private bool m_updating;

        private ConwayMesh m_seed;
        private ConwayMesh m_result;
        private List<string> m_seedNames = new List<string>();
        private int m_selectedCategory;
        private int m_selectedSeed;
        private string m_operatorString = "";

        /// <summary>
        /// Fields are written directly rather than through the setters, so construction runs no
        /// per-property recompute. It then does one row rebuild and one evaluation. Seed names must
        /// exist before the seed index is looked up, and the seed must be built before evaluating.
        /// A category or seed name that is not found falls back to index 0.
        /// </summary>
        public ConwayViewModel(string category, string seedName, string operators)
        {
            Operators = new FilterCollection<ConwayOperatorItem>();
            // Only allowed categories that the table actually contains are offered, sorted by
            // OrdinalIgnoreCase.
            Categories = AllowedCategories.Where(c => m_table.Categories.Contains(c))
                .OrderBy(c => c, StringComparer.OrdinalIgnoreCase).ToList();
            m_selectedCategory = Categories.IndexOf(category);
            if (m_selectedCategory < 0) m_selectedCategory = 0;

            RebuildSeedNames();
            m_selectedSeed = m_seedNames.IndexOf(seedName);
            if (m_selectedSeed < 0) m_selectedSeed = 0;

            m_operatorString = operators ?? "";

            BuildSeed();
            RebuildOperatorList();
            EvaluateNow();
        }

        public List<string> Categories { get; }

        public List<string> SeedNames
        {
            get => m_seedNames;
            private set => SetProperty(value, ref m_seedNames);
        }

        public int SelectedCategory
        {
            get => m_selectedCategory;
            set
            {
                // SetProperty returns false for an unchanged value, so reselecting the same
                // category does nothing.
                if (!SetProperty(value, ref m_selectedCategory) || m_updating)
                {
                    return;
                }

                // The old seed index refers to the previous category's list, so it is reset to 0.
                // Because the fields are assigned directly, change notifications for SeedNames and
                // SelectedSeed are raised by hand.
                RebuildSeedNames();
                RaisePropertyChanged(() => SeedNames);
                m_selectedSeed = 0;
                RaisePropertyChanged(() => SelectedSeed);
                BuildSeed();
                Recompute();
            }
        }

        public int SelectedSeed
        {
            get => m_selectedSeed;
            set
            {
                if (!SetProperty(value, ref m_selectedSeed) || m_updating)
                {
                    return;
                }

                BuildSeed();
                Recompute();
            }
        }

        /// <summary>
        /// Yields an empty name when the index is out of range, for example when the category has
        /// no items.
        /// </summary>
        public string SelectedSeedName => m_selectedSeed >= 0 && m_selectedSeed < m_seedNames.Count
                                              ? m_seedNames[m_selectedSeed] : "";

        public string SelectedCategoryName => m_selectedCategory >= 0 && m_selectedCategory < Categories.Count
                                                  ? Categories[m_selectedCategory] : "";

        private void RebuildSeedNames()
        {
            // A null item list from the table becomes an empty list, and the names are then
            // ordered with PolyhedraUtils.StrCmpLogicalW.
            List<string> names = new List<string>(m_table.ItemsByCategory(SelectedCategoryName) ?? Array.Empty<string>());
            names.Sort((a, b) => PolyhedraUtils.StrCmpLogicalW(a, b));
            m_seedNames = names;
        }

        private void BuildSeed()
        {
            m_seed = ConwaySeedResolver.FromLibraryName(SelectedSeedName);
        }

        /// <summary>The operator expression.</summary>
        public string OperatorString
        {
            get => m_operatorString;
            set
            {
                // Null becomes empty and the text is trimmed before comparing, so an edit that
                // only changes surrounding whitespace triggers no recompute.
                string next = (value ?? "").Trim();
                if (!SetProperty(next, ref m_operatorString) || m_updating)
                {
                    return;
                }

                Recompute();
            }
        }

        /// <summary>One row per written operator.</summary>
        public FilterCollection<ConwayOperatorItem> Operators { get; }

        public int SelectedOperator
        {
            get => m_selectedOperator;
            set => SetProperty(value, ref m_selectedOperator);
        }

        private int m_selectedOperator = -1;

        public string Statistics
        {
            get => m_statistics;
            private set => SetProperty(value, ref m_statistics);
        }

        private string m_statistics = string.Empty;

        public ConwayMesh Result => m_result;
        /// <summary>
        /// Returns an empty array for a row outside the token list or for a symbol the registry
        /// does not know.
        /// </summary>
        public ConwayParameter[] ParametersFor(int row)
        {
            List<ConwayToken> tokens = ConwayNotation.Tokenize(m_operatorString);
            if (row < 0 || row >= tokens.Count)
            {
                return Array.Empty<ConwayParameter>();
            }

            ConwayOperatorInfo info;
            return ConwayRegistry.TryGet(tokens[row].Symbol, out info) ? info.Parameters : Array.Empty<ConwayParameter>();
        }

        /// <summary>
        /// Returns 0 for an out-of-range row, an unknown symbol or an out-of-range parameter index.
        /// </summary>
        public double ParameterValue(int row, int parameter)
        {
            List<ConwayToken> tokens = ConwayNotation.Tokenize(m_operatorString);
            if (row < 0 || row >= tokens.Count)
            {
                return 0;
            }

            ConwayToken token = tokens[row];
            ConwayOperatorInfo info;
            // Reads the stored argument, or the parameter default when the operator
            // was written without it.
            return ConwayRegistry.TryGet(token.Symbol, out info) && parameter >= 0 && parameter < info.Parameters.Length
                       ? token.Arg(parameter, info.Parameters[parameter].Default)
                       : 0;
        }

        /// <summary>
        /// Writes a parameter back into the operator expression. Missing
        /// arguments take their registry defaults.
        /// </summary>
        public void SetParameter(int row, int parameter, double value)
        {
            // The argument array is sized to the operator's parameter count. For an operator with
            // two parameters written with one argument, setting parameter 1 to 0.3 gives arguments
            // (first argument, 0.3), and setting parameter 0 gives (value, default of parameter
            // 1). Stored arguments beyond the count are dropped.
            List<ConwayToken> tokens = ConwayNotation.Tokenize(m_operatorString);
            if (row < 0 || row >= tokens.Count)
            {
                return;
            }

            ConwayToken token = tokens[row];
            ConwayOperatorInfo info;
            if (!ConwayRegistry.TryGet(token.Symbol, out info))
            {
                return;
            }

            int count = info.Parameters.Length;
            if (parameter < 0 || parameter >= count)
            {
                return;
            }

            double[] args = new double[count];
            for (int i = 0; i < count; i++)
            {
                args[i] = i < token.Args.Length ? token.Args[i] : info.Parameters[i].Default;
            }

            args[parameter] = value;
            tokens[row] = new ConwayToken(token.Symbol, args);
            // Going through the OperatorString setter rebuilds the rows and re-evaluates.
            OperatorString = ConwayNotation.Compose(tokens);
        }

        /// <summary>Appends the palette operator's symbol to the end of the sequence.</summary>
        public void AddOperator(char symbol)
        {
            if (!CanAddOperator(symbol))
            {
                return;
            }

            OperatorString = m_operatorString + symbol;
        }

        /// <summary>True when the palette operator may still be appended.</summary>
        public bool CanAddOperator(char symbol)
        {
            // Every operator may repeat except those marked single-use.
            if (!ConwayRegistry.TryGet(symbol, out ConwayOperatorInfo info) || !info.SingleUse)
            {
                return true;
            }

            // A single-use operator is allowed only while no token already uses its symbol.
            return ConwayNotation.Tokenize(m_operatorString).All(t => t.Symbol != symbol);
        }

        /// <summary>Removes the row at <paramref name="row"/> from the expression.</summary>
        public void RemoveOperator(int row)
        {
            List<ConwayToken> tokens = ConwayNotation.Tokenize(m_operatorString);
            if (row < 0 || row >= tokens.Count)
            {
                return;
            }

            tokens.RemoveAt(row);
            OperatorString = ConwayNotation.Compose(tokens);
        }

        /// <summary>Moves the operator at <paramref name="row"/> one step toward the front.</summary>
        public void MoveOperatorUp(int row)
        {
            // At row 0 the target index is -1, so Swap refuses and the selection stays where it
            // was. The swap rebuilds the rows before the selection is set.
            if (Swap(row, row - 1))
            {
                SelectedOperator = row - 1;
            }
        }

        /// <summary>Moves the operator at <paramref name="row"/> one step toward the end.</summary>
        public void MoveOperatorDown(int row)
        {
            if (Swap(row, row + 1))
            {
                SelectedOperator = row + 1;
            }
        }

        /// <summary>
        /// Moves the operator at <paramref name="row"/> to the gap before
        /// <paramref name="insert"/> (0..Count). Composition is not commutative,
        /// so this is what makes re-ordering meaningful.
        /// </summary>
        public int MoveOperator(int row, int insert)
        {
            // Worked case: tokens a b c d, row 0, insert 3. Removing a gives b c d, dest becomes
            // 2, and the result is b c a d, with a placed just before d. Because the removal
            // shifts later items left, dest is insert minus one when the gap lies after the row.
            List<ConwayToken> tokens = ConwayNotation.Tokenize(m_operatorString);
            if (row < 0 || row >= tokens.Count || insert < 0 || insert > tokens.Count)
            {
                return -1;
            }

            // Both gaps next to the row leave the order unchanged, so -1 means no move was made.
            if (insert == row || insert == row + 1)
            {
                return -1;
            }

            ConwayToken moved = tokens[row];
            tokens.RemoveAt(row);
            int dest = insert > row ? insert - 1 : insert;
            tokens.Insert(dest, moved);
            OperatorString = ConwayNotation.Compose(tokens);
            SelectedOperator = dest;
            return dest;
        }

        /// <summary>Clears every operator, leaving the bare seed.</summary>
        public void ClearOperators()
        {
            OperatorString = "";
        }

        /// <summary>Reverses the operator sequence.</summary>
        public void ReverseOperators()
        {
            // With zero or one token the composed string is unchanged, so the setter does nothing.
            List<ConwayToken> tokens = ConwayNotation.Tokenize(m_operatorString);
            tokens.Reverse();
            OperatorString = ConwayNotation.Compose(tokens);
        }

        /// <summary>
        /// Returns false when either index is outside the token list, and callers then leave the
        /// selection alone.
        /// </summary>
        private bool Swap(int a, int b)
        {
            List<ConwayToken> tokens = ConwayNotation.Tokenize(m_operatorString);
            if (a < 0 || b < 0 || a >= tokens.Count || b >= tokens.Count)
            {
                return false;
            }

            ConwayToken tmp = tokens[a];
            tokens[a] = tokens[b];
            tokens[b] = tmp;
            OperatorString = ConwayNotation.Compose(tokens);
            return true;
        }

        /// <summary>
        /// Re-evaluates and republishes the preview without rebuilding the rows.
        /// </summary>
        public void RaisePreview()
        {
            EvaluateNow();
        }

        private void Recompute()
        {
            RebuildOperatorList();
            EvaluateNow();
        }

        // Rebuilds the editable list one row per written operator so the user can
        // select and drag rows to re-order the geometric result.
        private void RebuildOperatorList()
        {
            m_updating = true;
            try
            {
                Operators.Clear();
                foreach (ConwayToken token in ConwayNotation.Tokenize(m_operatorString))
                {
                    // Each row always has three text columns, which stay blank beyond the
                    // operator's parameter count.
                    string[] cols = { "", "", "" };

                    // One column per parameter the operator takes (up to three);
                    // blank when the operator has no parameters.
                    if (ConwayRegistry.TryGet(token.Symbol, out ConwayOperatorInfo info))
                    {
                        int n = Math.Min(3, info.Parameters.Length);
                        for (int i = 0; i < n; i++)
                        {
                            double v = token.Arg(i, info.Parameters[i].Default);
                            // Integer parameters are rounded, so 2.6 shows as 3. Other values show
                            // up to three decimals in invariant culture, so 0.12345 shows as
                            // 0.123.
                            cols[i] = info.Parameters[i].IsInteger
                                          ? ((int)Math.Round(v)).ToString(System.Globalization.CultureInfo.InvariantCulture)
                                          : v.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }

                    // Unknown symbols still get a row, named by the symbol character itself.
                    Operators.Add(new ConwayOperatorItem(token.Symbol, NameOf(token.Symbol), cols[0], cols[1], cols[2]));
                }
            }
            finally
            {
                m_updating = false;
            }
        }

        private void EvaluateNow()
        {
            Build(m_seed, m_operatorString, out ConwayMesh result, out string statistics, out Mesh mesh);
            Apply(result, statistics, mesh);
        }

        // Pure geometry + statistics; Apply then publishes the result.
        private static void Build(ConwayMesh seed, string operators, out ConwayMesh result, out string statistics, out Mesh mesh)
        {
            result = null;
            mesh = null;
            if (seed == null)
            {
                statistics = "No seed";
                return;
            }

            if (!ConwayNotation.TryValidateOperators(operators, out string reason))
            {
                statistics = reason;
                return;
            }

            try
            {
                result = ConwayNotation.Evaluate(seed, operators);
                // For example, a cube seed with an empty expression would report 8 vertices, 12
                // edges and 6 faces, if evaluating an empty expression returns the seed.
                statistics = $"Vertices: {result.VertexCount}    Edges: {result.EdgeCount}    Faces: {result.FaceCount}";
                mesh = result.ToRhinoMesh();
            }
            catch (Exception)
            {
                result = null;
                statistics = "Operator not valid for this seed";
            }
        }

        private void Apply(ConwayMesh result, string statistics, Mesh mesh)
        {
            // A failed evaluation leaves the last good result in place, while Statistics always
            // shows the latest message.
            if (result != null)
            {
                m_result = result;
            }

            Statistics = statistics;
            // With no mesh no event is raised, so the viewport keeps the previous preview.
            if (mesh != null)
            {
                PreviewChanged?.Invoke(new PreviewChangedEventArgs(mesh));
            }
        }

        private static string NameOf(char symbol)
        {
            return ConwayRegistry.TryGet(symbol, out ConwayOperatorInfo info) ? info.Name : symbol.ToString();
        }
    }
}
