using System;
using System.Windows.Markup;

namespace GALVOTIX.App.Wpf.Encoding
{
    /// <summary>
    /// Class To Extend functionality
    /// </summary>
    public class DescriptionExtension : TranslatedLabel
    {
        /// <summary>
        /// Standard default constructor
        /// </summary>
        public DescriptionExtension() { }

        /// <summary>
        /// constructor to be called with correct id
        /// </summary>
        /// <param name="id">predefined Id</param>
        public DescriptionExtension(string id)
            : base(id) { }

        /// <summary>
        /// serves the result
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns></returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Appends a colon for field labels; a null Result throws here, so Id must be set
            // before the value is provided.
            return Result.Trim() + ":";
        }
    }
}
