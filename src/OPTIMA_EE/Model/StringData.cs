/*
 * Single-string wrapper used to carry print template XML both ways.
 */
namespace OPTIMA_EE.Model
{
    public class StringData
    {
        public string Data { get; set; }
    }
}
