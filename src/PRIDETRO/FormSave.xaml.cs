/*
 * A window that, as soon as it is constructed, has UploadService save into the machine-wide
 * application data folder, then opens that folder in Explorer.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;

namespace PRIDETRO
{
    /// <summary>
    /// Logique d'interaction pour FormSave.xaml
    /// </summary>
    public partial class FormSave : Window
    {
        private readonly OPTIMA_EE.Service.UploadService _uploadService = new OPTIMA_EE.Service.UploadService();

        public FormSave()
        {
            InitializeComponent();
            SaveStart();
        }
        void SaveStart()
        {
            Task<string> FileIdTask = this._uploadService.Save(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData));

            // Wait blocks the UI thread inside the constructor until the save ends. A faulted save
            // throws an AggregateException here, and Explorer is not opened.
            FileIdTask.Wait();
            Process.Start("explorer.exe", System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData));
           
        }
       
    }
}
