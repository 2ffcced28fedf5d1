// Stand-in for Xamarin.CommunityToolkit's MultiMathExpressionConverter; the toolkit's NuGet build
// is not to be had here. The parameter is an arithmetic expression (numbers, + - * /, brackets) over
// the bound values, named x0, x1 ... in order, e.g. "x0 / 100 * x1"; the result is a double.
using System.Globalization;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Converters
{
    public class MultiMathExpressionConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter is not string expression || values == null || values.Any(v => v == null))
            {
                return null;
            }
            var x = values.Select(v => System.Convert.ToDouble(v, CultureInfo.InvariantCulture)).ToArray();
            return new Expression(expression, x).Evaluate();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();

        private sealed class Expression
        {
            private readonly string _text;
            private readonly double[] _x;
            private int _pos;

            public Expression(string text, double[] x)
            {
                _text = text;
                _x = x;
            }

            public double Evaluate()
            {
                var value = Sum();
                Skip();
                if (_pos < _text.Length)
                {
                    throw new FormatException($"Unexpected '{_text[_pos]}' in \"{_text}\".");
                }
                return value;
            }

            private double Sum()
            {
                var value = Product();
                while (Next('+') || Next('-'))
                {
                    value = _text[_pos - 1] == '+' ? value + Product() : value - Product();
                }
                return value;
            }

            private double Product()
            {
                var value = Operand();
                while (Next('*') || Next('/'))
                {
                    value = _text[_pos - 1] == '*' ? value * Operand() : value / Operand();
                }
                return value;
            }

            private double Operand()
            {
                if (Next('-'))
                {
                    return -Operand();
                }
                if (Next('('))
                {
                    var value = Sum();
                    if (!Next(')'))
                    {
                        throw new FormatException($"Missing ')' in \"{_text}\".");
                    }
                    return value;
                }
                Skip();
                var start = _pos;
                if (_pos < _text.Length && char.ToLowerInvariant(_text[_pos]) == 'x')
                {
                    _pos++;
                    while (_pos < _text.Length && char.IsDigit(_text[_pos])) _pos++;
                    return _x[int.Parse(_text.Substring(start + 1, _pos - start - 1), CultureInfo.InvariantCulture)];
                }
                while (_pos < _text.Length && (char.IsDigit(_text[_pos]) || _text[_pos] == '.')) _pos++;
                return double.Parse(_text.Substring(start, _pos - start), CultureInfo.InvariantCulture);
            }

            private bool Next(char c)
            {
                Skip();
                if (_pos < _text.Length && _text[_pos] == c)
                {
                    _pos++;
                    return true;
                }
                return false;
            }

            private void Skip()
            {
                while (_pos < _text.Length && char.IsWhiteSpace(_text[_pos])) _pos++;
            }
        }
    }
}
