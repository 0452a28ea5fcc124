using PrintForm;
using PRIDETRO;
using System.Windows;
using System.Windows.Controls;

namespace DeviceControl
{
}
