namespace RhinoPolyhedra.Commands
{
    /// <summary>
    /// One row (operator) of the Conway operator stack.
    /// Encapsulates a single Conway operator, including its parameter values.
    /// </summary>
    internal class ConwayOperatorItem
    {
        /// <summary>
        /// Null values become empty strings, so the three value columns never show null.
        /// </summary>
        public ConwayOperatorItem(char symbol, string name, string value1 = "", string value2 = "", string value3 = "")
        {
            Symbol = symbol;
            Name = name;
            Value1 = value1 ?? "";
            Value2 = value2 ?? "";
            Value3 = value3 ?? "";
        }

        public char Symbol { get; }
        public string Name { get; }
        public string Value1 { get; }
        public string Value2 { get; }
        public string Value3 { get; }

        public string Display => Name;
    }
}
