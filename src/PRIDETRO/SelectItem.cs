/*
 * Plain pair of Value and Text strings with no logic.
 */
using System;

namespace PRIDETRO
{
    public class SelectItem
    {
        public string Value { get; set; }
        public String Text { get; set; }
    }
}
