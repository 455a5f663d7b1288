/*
 * Attribute that marks a screen class with its view model type; open generic types are used as
 * well.
 */
using System;

namespace FenleZa.LabEQIP.Desktop.View.Screens
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ScreenDataContextAttribute : Attribute
    {
        public ScreenDataContextAttribute(Type dataContextType)
        {
            DataContextType = dataContextType;
        }

        public Type DataContextType { get; private set; }
    }
}
