namespace gardaLia.Views.Converters
{
    /// <summary>
    /// How CanExecuteAggregationConverter combines its commands.
    /// </summary>
    public enum AggregationOperator
    {
        Any,
        All
    }

    /// <summary>
    /// What CanExecuteAggregationConverter returns for its result.
    /// </summary>
    public enum ReturnType
    {
        Visibility
    }
}
