using System;

namespace Zenrilin.Support.Excpetion
{
    /// <summary>
    /// Thrown when a text from the server names no value of the enum it should convert to.
    /// </summary>
    public class EnumConvertException : Exception
    {
        public EnumConvertException()
        {
        }
    }
}
