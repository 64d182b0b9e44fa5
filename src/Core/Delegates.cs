/*
 * Declares a property-change event delegate that takes the ComponentModel event arguments class.
 */
using System.ComponentModel;

namespace DbStudio.Core
{
    internal delegate void PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e);
}
