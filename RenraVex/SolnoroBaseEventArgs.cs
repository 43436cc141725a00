/*
 * Event payload that carries one int, one string, one double and one bool for handlers; any value
 * not set keeps its default.
 */
using System;

namespace RenraVex
{
    public class SolnoroBaseEventArgs : EventArgs
    {
        public int IntValue { get; set; }
        public string StringValue { get; set; }
        public double DoubleValue { get; set; }
        public bool BoolValue { get; set; }
    }
}
