/*
 * Holds a real-number cell value as text, together with an inclusive minimum and maximum and a
 * delegate that turns text into a double. Validate and Trim both pass the text through that
 * delegate: Validate checks the number against the bounds, and Trim clamps it to the nearest
 * bound. When no converter is supplied, Initialize substitutes DefaultConverter, which parses the
 * text as an IEC literal and turns any parse failure into the "value not allowed" error.
 */
using System;

using _3S.CoDeSys.Controls.Controls;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core;

namespace PELTELOR.ElreVia.Ethercat
{
    /// <summary>
    /// Real value cell data for treetable.
    /// </summary>
    public class RealCellTreeTableViewCellData: GenericCellTreeTableViewCellData
    {
        private double          _dMin;
        private double          _dMax;
        private string          _stValue;
        private RealValueConverter _converter;      // value converter
        
        /// <summary>
        /// Create a new real cell data.
        /// </summary>
        /// <param name="stValue">Value as text</param>
        /// <param name="dMin">Min. value.</param>
        /// <param name="dMax">Max. value.</param>
        /// <param name="converter">Converter</param>
        public RealCellTreeTableViewCellData(string stValue, double dMin, double dMax, RealValueConverter converter)
        {
            this.Initialize(stValue, dMin, dMax, converter);
        }

        /// <summary>
        /// Create a new real cell data.
        /// </summary>
        /// <param name="stValue">Value as text</param>
        public RealCellTreeTableViewCellData(string stValue)
        {
            // The full double range means any text that converts passes Validate, so only
            // conversion failures are rejected.
            this.Initialize(stValue, Double.MinValue, Double.MaxValue, null);
        }

        private void Initialize(string stValue, double dMin, double dMax, RealValueConverter converter)
        {
            _converter = converter;
            // The null converter is replaced here, so Validate, Trim and the Converter property
            // never hand out null, and a copy built from Converter keeps the default parser.
            if(_converter == null)
            {
                _converter = DefaultConverter;
            }
            _stValue = stValue;
            _dMin = dMin;
            _dMax = dMax;
        }


        /// <summary>
        /// Return type of this cell.
        /// </summary>
        public override GenericCellDataType Type
        {
            get { return GenericCellDataType.Real; }
        }

        /// <summary>
        /// Return text to display in tooltips.
        /// </summary>
        /// <returns>String</returns>
        public override string ToString()
        {
            try
            {
                return _stValue.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        public double Min
        {
            get { return _dMin; }
        }

        public double Max
        {
            get { return _dMax; }
        }

        public bool Validate(string stValue)
        {
            // Validate does not catch converter exceptions, so unparseable text raises the error
            // instead of returning false.
            double value = _converter(stValue);
            return value >= _dMin && value <= _dMax;
        }

        public string Trim(string stValue)
        {
            double value = _converter(stValue);
            // Example: with bounds 0 and 10, "12.5" converts to 12.5, is clamped to 10 and is
            // returned as "10", formatted with the invariant culture.
            if(value < _dMin)
                value = _dMin;
            else if(value > _dMax)
                value = _dMax;
            return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public string Value
        {
            get { return _stValue; }
        }

        public override int CompareTo(object obj)
        {
            // Compares the display text, not the numbers, so "10" sorts before "9".
            return ToString().CompareTo(obj.ToString());
        }

        public RealValueConverter Converter
        {
            get { return _converter; }
        }

        private double DefaultConverter(string stValue)
        {
            IConverterFromIEC converter = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
            object value;
            TypeClass typeClass;
            try
            {
                converter.GetLiteralValue(stValue, out value, out typeClass);
                return  Convert.ToDouble(value);
            }
            catch
            {
                throw new Exception(PELTELOR.ElreVia.Ethercat.Strings.Error_Value_not_allowed);
            }
        }

        // converter函数，用于将一个字符串表示的值转换成一个数值型的结果
        public delegate double RealValueConverter(string stValue);
    }
}
