using PRIDETRO;
using Xceed.Wpf.Toolkit;

using System.Windows;
using OPTIMA_EE.Model;

namespace OPTIMA_EE.ViewModel
{
}
