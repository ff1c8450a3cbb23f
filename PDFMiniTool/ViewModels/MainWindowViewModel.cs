/*
 * Backs the main window of a PDF tool. Its commands open a PDF, turn protection on, set user and
 * owner passwords and a destination path, save, and switch the UI language. All of them act on one
 * IPDFDocumentExt passed to the constructor. Opening and saving run on separate STA threads, so
 * command states are refreshed through the dispatcher captured at construction. Drag-and-drop
 * keeps the dragged path from DragEnter for DragOver and Drop, and shows an icon adorner on the
 * main grid until leave or drop.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using PDFMiniTool.Models;
using PDFMiniTool.Properties;
using PDFMiniTool.Views;
using BelvoLia.Adorners;
using BelvoLia.Dialogs.SelectLanguage;
using WPFLocalizeExtension.Engine;

namespace PDFMiniTool.ViewModels
{
    /// <summary>
    /// Derives from MVVM Light's ViewModelBase, whose RaisePropertyChanged lets CurrentCultureInfo
    /// notify bindings.
    /// </summary>
    public class MainWindowViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Dispatcher of the thread that constructed the view model; SafeRefreshCommand marshals to
        /// it from the open thread.
        /// </summary>
        private readonly Dispatcher _dispatcher;
        
        /// <summary>
        /// Icon adorner shown during a file drag, or null when none is shown. DragEnter creates it,
        /// DragOver moves it, and DragLeave and Drop remove it and clear the field.
        /// </summary>
        private AdornerFileDragAndDrop _afDaD;
        public RelayCommand OpenPDFCommand { get; private set; }

        public RelayCommand SavePDFCommand { get; private set; }

        public RelayCommand SetProtectPDFCommand { get; private set; }

        public RelayCommand SetUserPasswordCommand { get; private set; }

        public RelayCommand SetOwnerPasswordCommand { get; private set; }

        public RelayCommand SetPermitPDFCommand { get; private set; }

        public RelayCommand SetDestinationPathCommand { get; private set; }

        public RelayCommand SetCurrentCultureCommand { get; private set; }

        public RelayCommand<DragEventArgs> DragEnterCommand { get; private set; }

        public RelayCommand<DragEventArgs> DragOverCommand { get; private set; }

        public RelayCommand<DragEventArgs> DragLeaveCommand { get; private set; }

        public RelayCommand<DragEventArgs> DropCommand { get; private set; }

        /// <summary>
        /// Path of the single file seen by the last DragEnter. DragOver and Drop test its extension
        /// instead of reading the drag data again. An empty path has no extension, so it gets no
        /// drop effect.
        /// </summary>
        private string _pathDragAndDrop = "";

        /// <summary>
        /// File filter of the open and save dialogs, in the current language.
        /// </summary>
        private static string PdfNameFilter
        {
            // If the two resources held "PDF files" and "pdf", this would give "PDF files|*.pdf",
            // one label and pattern pair in the form the file dialogs expect.
            get { return String.Format("{0}|*.{1}", Resources.Resources.String_OpenSaveDlgFilter_PDF, Resources.Resources.String_pdf); }
        }

        /// <summary>
        /// The document every command works on; OpenPDF, SavePDF and the can-execute checks test it
        /// for null first.
        /// </summary>
        public IPDFDocumentExt Doc { get; set; }

        public CultureInfo CurrentCultureInfo
        {
            get { return Thread.CurrentThread.CurrentCulture; }
            set
            {
                // Compares by culture name, so assigning an equal culture does nothing and raises
                // no notification; value must not be null, since its Name is read here.
                if (Thread.CurrentThread.CurrentCulture.Name != value.Name)
                {
                    // Switches the localization engine, so bound localized texts change, and both
                    // cultures of the calling thread, so resource lookups and formatting follow.
                    LocalizeDictionary.Instance.Culture = value;
                    Thread.CurrentThread.CurrentCulture = value;
                    Thread.CurrentThread.CurrentUICulture = value;
                    RaisePropertyChanged("CurrentCultureInfo");
                }
            }
        }

        public MainWindowViewModel(IPDFDocumentExt doc)
        {
            Doc = doc;
            // Captured here so that work on the open thread can later reach this thread.
            _dispatcher = Dispatcher.CurrentDispatcher;
            OpenPDFCommand = new RelayCommand(OpenPDF);
            SavePDFCommand = new RelayCommand(SavePDF, CanSavePDF);
            SetProtectPDFCommand = new RelayCommand(SetProtectPDF, CanSetProtectPDF);
            SetUserPasswordCommand = new RelayCommand(SetUserPassword, CanSetPassword);
            SetOwnerPasswordCommand = new RelayCommand(SetOwnerPassword, CanSetPassword);
            SetPermitPDFCommand = new RelayCommand(() => { }, CanSetPassword);
            SetDestinationPathCommand = new RelayCommand(SetDestinationPath, CanSetDestinationPath);
            SetCurrentCultureCommand = new RelayCommand(SetCurrentCulture);
            DragEnterCommand = new RelayCommand<DragEventArgs>(DragEnter);
            DragOverCommand = new RelayCommand<DragEventArgs>(DragOver);
            DragLeaveCommand = new RelayCommand<DragEventArgs>(DragLeave);
            DropCommand = new RelayCommand<DragEventArgs>(Drop);
        }

        /// <summary>
        /// Makes WPF re-query CanExecute on each command whose state depends on Doc, for example
        /// after an open. The culture command has no can-execute check and is left out.
        /// </summary>
        private void RefreshCommand()
        {
            OpenPDFCommand.RaiseCanExecuteChanged();
            SavePDFCommand.RaiseCanExecuteChanged();
            SetProtectPDFCommand.RaiseCanExecuteChanged();
            SetUserPasswordCommand.RaiseCanExecuteChanged();
            SetOwnerPasswordCommand.RaiseCanExecuteChanged();
            SetPermitPDFCommand.RaiseCanExecuteChanged();
            SetDestinationPathCommand.RaiseCanExecuteChanged();
        }

        private void SafeRefreshCommand()
        {
            // Command state changes reach UI elements, so from a worker thread the refresh runs on
            // the captured dispatcher; Invoke waits until it has finished.
            if (_dispatcher.CheckAccess())
                RefreshCommand();
            else
                _dispatcher.Invoke(new Action(RefreshCommand));
        }

        private void OpenPDF()
        {
            // Without a document there is nothing to open into, so no dialog is shown.
            if (Doc == null)
                return;

            var ofd = new OpenFileDialog();
            ofd.InitialDirectory = Environment.CurrentDirectory;
            ofd.Filter = PdfNameFilter;
            ofd.Multiselect = false;
            ofd.Title = Resources.Resources.String_OpenDlgTitle;

            var result = ofd.ShowDialog();
            // Cancel returns false, and then nothing is opened.
            if (result == false)
                return;
            // Shares the threaded open with Drop.
            OpenPDF(ofd.FileName);
        }

        private void OpenPDF(string fileName)
        {
            // The catch runs on the worker thread, where Open throws, so a failed open shows its
            // message instead of ending the process.
            Thread thr = new Thread(() => 
            {
                try 
                {
                    Doc.Open(fileName, null);
                    // Reached only when Open returns normally; an exception skips the refresh and
                    // goes to the catch.
                    SafeRefreshCommand();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, MainWindow.ApplicationName, MessageBoxButton.OK,
                                    MessageBoxImage.Hand);
                }
            }); 
            // STA, so the message box in the catch can be shown from this thread.
            thr.SetApartmentState(ApartmentState.STA);
            // Returns at once and Open runs in the background, so the UI thread is not blocked
            // while the file loads.
            thr.Start();
        }

        private void SavePDF()
        {
            MessageBoxResult result; 
            if (Doc == null)
                return;
            // The outer catch covers the dialogs and Doc calls made on this thread before the save
            // thread starts.
            try
            {
                // Cancel aborts the save. No resets the destination to the open file, which skips
                // both checks below. Yes lets the user pick a destination first.
                if (Doc.IsFullPathModified && Doc.FullPath == "")
                {
                    result = MessageBox.Show(Resources.Resources.LblPDFAlreadyOpen, MainWindow.ApplicationName,
                                             MessageBoxButton.YesNoCancel,
                                             MessageBoxImage.Question);
                    if (result == MessageBoxResult.Cancel)
                        return;
                    if (result == MessageBoxResult.No)
                    {
                        Doc.ModifiedFullPath = Doc.FullPath;
                    }
                    if (result == MessageBoxResult.Yes)
                    {
                        // If the save dialog is cancelled, the previous destination stays and the
                        // checks below still run.
                        SetDestinationPath();
                    }
                }
                // Answering No here leaves the destination empty and goes on to the save.
                if (Doc.IsFullPathModified && Doc.ModifiedFullPath == "")
                {
                    result = MessageBox.Show(Resources.Resources.LblNewPDF, MainWindow.ApplicationName,
                                             MessageBoxButton.YesNoCancel,
                                             MessageBoxImage.Question);
                    if (result == MessageBoxResult.Cancel)
                        return;
                    if (result == MessageBoxResult.Yes)
                    {
                        SetDestinationPath();
                    }
                }
                // A destination equal to the open file's path is refused: the user gets a warning
                // and nothing is saved.
                if (Doc.IsFullPathModified && Doc.ModifiedFullPath == Doc.FullPath)
                {
                    MessageBox.Show(Resources.Resources.LblCantOverwriteOpenFile, MainWindow.ApplicationName,
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Exclamation);
                    return;
                }
                // This try covers creating and starting the thread; the work inside the lambda
                // runs after the method has returned.
                try
                {
                    Thread thr = new Thread(() =>
                    {
                        // A false result shows nothing; success shows a message naming
                        // Doc.FullPath.
                        if (Doc.Save())
                        {
                            MessageBox.Show(String.Format(Resources.Resources.MsgBox_FileSaved, Doc.FullPath), Resources.Resources.MsgBox_Title_FileSaved,
                                            MessageBoxButton.OK,
                                            MessageBoxImage.Asterisk);
                        }
                    });
                    thr.SetApartmentState(ApartmentState.STA);
                    thr.Start();
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message, MainWindow.ApplicationName, MessageBoxButton.OK,
                                    MessageBoxImage.Hand);
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, MainWindow.ApplicationName, MessageBoxButton.OK,
                                MessageBoxImage.Hand);
            }
        }

        private bool CanSavePDF()
        {
            // Saving needs a document that can be changed; IsLoaded is not tested here.
            return Doc != null && !Doc.IsReadOnly;
        }

        private void SetProtectPDF()
        {
            // The action only refreshes command states, so the password and permission commands
            // re-read Doc.IsProtected through CanSetPassword.
            SafeRefreshCommand();
        }

        private bool CanSetProtectPDF()
        {
            // Protection can be toggled only for a loaded document that can be changed.
            return Doc != null && Doc.IsLoaded && !Doc.IsReadOnly;
        }

        private void SetUserPassword()
        {
            // The dialog returns the confirmed password in its Password property.
            var dialog = new PasswordConfirmedDialog();
            // Cancel or closing the dialog sets nothing.
            if (dialog.ShowDialog() == true)
            {
                // Doc is not tested for null here; the command's CanSetPassword check already
                // requires it.
                Doc.UserPassword = dialog.Password;
            }
        }

        private void SetOwnerPassword()
        {
            // Same flow as SetUserPassword, but it writes the owner password.
            var dialog = new PasswordConfirmedDialog();
            if (dialog.ShowDialog() == true)
            {
                Doc.OwnerPassword = dialog.Password;
            }
        }

        /// <summary>
        /// Passwords and permissions can be set only while protection is on and the document can
        /// be changed.
        /// </summary>
        private bool CanSetPassword()
        {
            if (Doc != null && Doc.IsProtected && !Doc.IsReadOnly)
                return true;
            return false;
        }

        /// <summary>
        /// Runs both as a command and from inside SavePDF's questions about the destination.
        /// </summary>
        private void SetDestinationPath()
        {
            var sfd = new SaveFileDialog(); 
            sfd.InitialDirectory = Environment.CurrentDirectory;
            sfd.Filter = PdfNameFilter;
            sfd.Title = Resources.Resources.String_SaveDlgTitle;
            // Proposes the open file's name; an empty FullPath gives an empty proposal.
            sfd.FileName = Path.GetFileName(Doc.FullPath);

            Nullable<bool> result = sfd.ShowDialog();
            // On cancel, Doc.ModifiedFullPath keeps its previous value.
            if (result == false)
                return;
            // Only stores the chosen path; SavePDF does the writing.
            Doc.ModifiedFullPath = sfd.FileName;
        }

        private bool CanSetDestinationPath()
        {
            // Same condition as CanSetProtectPDF, so the destination can be chosen whenever
            // protection can be toggled.
            if (Doc != null && Doc.IsLoaded && !Doc.IsReadOnly)
                return true;
            return false;
        }

        private void SetCurrentCulture()
        {
            // The language picker opens with the current culture name preselected.
            var dialog =
                new SelectLanguageDialog(Thread.CurrentThread.CurrentCulture.Name);
            var result = dialog.ShowDialog();

            if (result == true)
            {
                // A confirmed dialog with no selection changes nothing and saves no setting.
                if (dialog.SelectedLanguage != null)
                {
                    CurrentCultureInfo = dialog.SelectedLanguage;
                    // Stores only the two-letter language code, so for de-AT it saves "de" and the
                    // region is not kept.
                    Settings.Default.Culture_ISO_CODE = CurrentCultureInfo.TwoLetterISOLanguageName;
                    Settings.Default.Save();
                    ViewHelpers.DialogHelper.RefreshDialog(Application.Current);
                }
            }
      }

        private void DragEnter(DragEventArgs args)
        {
            // Marked handled on every path, including refusals, so the event goes no further.
            args.Handled = true;
            if (!args.Data.GetDataPresent(DataFormats.FileDrop))
            {
                args.Effects = DragDropEffects.None;
                return;
            }
            var possibleFilenames = args.Data.GetData(DataFormats.FileDrop) as string[];

            // Only a drag of exactly one file is considered. With two files there is no effect,
            // and _pathDragAndDrop keeps its previous value.
            if ((possibleFilenames == null) || (possibleFilenames.Length != 1))
            {
                args.Handled = true;
                args.Effects = DragDropEffects.None;
                return;
            }
            // Remembered here because DragOver and Drop read this path rather than the drag data.
            _pathDragAndDrop = possibleFilenames[0];

            var extension = Path.GetExtension(_pathDragAndDrop);
            // ToLower lets ".PDF" match too, while "a.pdf.txt" yields ".txt" and is refused.
            if ((extension == null) || (extension.ToLower() != ".pdf"))
                args.Effects = DragDropEffects.None;
            else
                args.Effects = DragDropEffects.Copy;
            // The icon adorner is shown for any single file, PDF or not. The PDF check only sets
            // the drop effect. A folder has no associated icon, so it gets no adorner.
            Icon ico = File.Exists(_pathDragAndDrop) ? System.Drawing.Icon.ExtractAssociatedIcon(_pathDragAndDrop) : null;
            if (ico == null) return;
            var adornerLayer =
                AdornerLayer.GetAdornerLayer((((MainWindow) Application.Current.MainWindow).mainGrid));
            // The position is taken relative to mainGrid, the element whose adorner layer holds
            // the icon, so the icon appears at the cursor.
            System.Windows.Point p = args.GetPosition(((MainWindow) Application.Current.MainWindow).mainGrid);
            _afDaD = new AdornerFileDragAndDrop(
                ((MainWindow) Application.Current.MainWindow).mainGrid, p, ico);
            adornerLayer.Add(_afDaD);
        }

        private void DragOver(DragEventArgs args)
        {
            args.Handled = true;
            if (!args.Data.GetDataPresent(DataFormats.FileDrop))
            {
                args.Effects = DragDropEffects.None;
                return;
            }
            // Tests the path stored by DragEnter, so the effect here matches the one set on enter.
            var extension = Path.GetExtension(_pathDragAndDrop);
            if ((extension == null) || (extension.ToLower() != ".pdf"))
                args.Effects = DragDropEffects.None;
            else
                args.Effects = DragDropEffects.Copy;

            if (_afDaD != null)
            {
                System.Windows.Point p = args.GetPosition(((MainWindow) Application.Current.MainWindow).mainGrid);
                // Assigning Pt moves the icon with the cursor.
                _afDaD.Pt = p;
            }
        }

        private void DragLeave(DragEventArgs args)
        {
            args.Handled = true;
            // Takes the icon off the grid once the drag leaves the window's drop target.
            if (_afDaD != null)
            {
                var adornerLayer =
                    AdornerLayer.GetAdornerLayer((((MainWindow) Application.Current.MainWindow).mainGrid));
                adornerLayer.Remove(_afDaD);
                // Cleared so that DragOver stops moving the icon and a later Drop does not act on
                // it.
                _afDaD = null;
            }
        }

        private void Drop(DragEventArgs args)
        {
            args.Handled = true;
            // The open happens only inside this block, so a drop without an adorner, such as a
            // file with no associated icon, opens nothing.
            if (_afDaD != null)
            {
                var adornerLayer =
                    AdornerLayer.GetAdornerLayer((((MainWindow) Application.Current.MainWindow).mainGrid));
                adornerLayer.Remove(_afDaD);
                _afDaD = null;

                // The adorner is removed first, so non-file data and non-PDF paths end the drag
                // cleanly without opening.
                if (!args.Data.GetDataPresent(DataFormats.FileDrop))
                    return;
                var extension = Path.GetExtension(_pathDragAndDrop);
                if ((extension == null) || (extension.ToLower() != ".pdf"))
                    return;

                // Opens on a worker thread, the same way as from the open dialog.
                OpenPDF(_pathDragAndDrop);
            }
        }
    }
}
