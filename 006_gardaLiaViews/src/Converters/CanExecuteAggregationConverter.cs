/*
 * Reduces a set of bound values to one result by asking each ICommand among them whether it can
 * execute, and ignores values that are not commands. The answers are combined with Any or All, and
 * the outcome is mapped through the chosen ReturnType. Each command receives the converter itself
 * as its CanExecute parameter.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace gardaLia.Views.Converters
{
    public class CanExecuteAggregationConverter : IMultiValueConverter
    {
        public AggregationOperator Operator { get; set; }

        public ReturnType ReturnType { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            AggregationOperator op = Operator;

            switch (op)
            {
                case AggregationOperator.Any:
                    // Any stops at the first command that can execute, and with no commands
                    // present the result is false.
                    foreach (var command in values.OfType<ICommand>())
                        if (command.CanExecute(this))
                            return GetReturnValue(true);
                    return GetReturnValue(false);
                case AggregationOperator.All:
                    // All stops at the first command that cannot execute, so with no commands
                    // present the result is true.
                    foreach (var command in values.OfType<ICommand>())
                        if (!command.CanExecute(this))
                            return GetReturnValue(false);
                    return GetReturnValue(true);
                default:
                    return GetReturnValue(false);
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only Visibility is mapped, with true to Visible and false to Collapsed; every other
        /// ReturnType yields null.
        /// </summary>
        private object GetReturnValue(bool value)
        {
            ReturnType rt = ReturnType;
            switch (rt)
            {
                case ReturnType.Visibility:
                    return value ? Visibility.Visible : Visibility.Collapsed;
                default:
                    return null;
            }
        }
    }
}
