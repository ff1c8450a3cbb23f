using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using Unity;
using Unity.Lifetime;
using PDFMiniTool.Models;
using PDFMiniTool.Resources;
using PDFMiniTool.ViewModels;
using PDFMiniTool.Views;
using BelvoLia.UserControls.HeaderAd;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows;
using WPFLocalizeExtension.Engine;

namespace PDFMiniTool
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class Bootstrapper : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(string propertyname)
        {
            // The handler is copied first so a subscriber leaving between the null check and the
            // call cannot cause a null dereference.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyname));
        }
        /// <summary>
        /// An empty property name tells WPF bindings that every property on this object changed.
        /// </summary>
        public void RaiseAllPropertyChanged()
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(string.Empty));
        }

        #endregion

        /// <summary>
        /// App.xaml declares one instance as the "Locator" resource, so the app uses a single
        /// container.
        /// </summary>
        public Bootstrapper()
        {
            this.Container = new UnityContainer();
            this.ConfigureContainer();
        }

        public IUnityContainer Container { get; private set; }

        /// <summary> Setup  a unity service locator</summary>
        private void ConfigureContainer()
        {
            // register (depencency injection) models

            this.Container.RegisterType<IPDFDocumentExt, PDFDocumentExt2>();
            // Every resolve returns this same Resources object.
            this.Container.RegisterInstance(new Resources.Resources());

            // register views into the container as they have a one-to-one map with the view model
            // note ensure the view model is registered, and the correct singleton life cycle for the view model.
            this.Container.RegisterType<MainWindow>(new ContainerControlledLifetimeManager());
           
        }

        // public API
        public MainWindow MainWindow
        {
            // MainWindow has a container-controlled lifetime, so every read returns the same
            // window.
            get { return this.Container.Resolve<MainWindow>(); }
        }

        // public API
        public MainWindowViewModel MainWindowViewModel
        {
            // The view model is not registered; Unity builds this concrete type anew on each read.
            get { return this.Container.Resolve<MainWindowViewModel>(); }
        }

        public IPDFDocumentExt PDFDocumentExt
        {
            // Registered without a lifetime manager, so each read creates a new PDFDocumentExt2.
            get { return this.Container.Resolve<IPDFDocumentExt>(); }
        }

        internal Resources.Resources Resources
        {
            get { return this.Container.Resolve<Resources.Resources>(); }
        }

        public HeaderAd HeaderAd
        {
            // Not registered, so each read builds a new HeaderAd.
            get { return this.Container.Resolve<HeaderAd>(); }
        }

        public CultureInfo CurrentCultureInfo
        {
            // Read from the calling thread each time; on the UI thread this is the culture set at
            // startup.
            get { return Thread.CurrentThread.CurrentCulture; }
        }
    }
}
