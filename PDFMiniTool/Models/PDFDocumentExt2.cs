/*
 * Wraps one iTextSharp PdfReader as a bindable model of a PDF's info entries, encryption
 * permissions and opening preferences, and writes edits back through a PdfStamper. Open calls
 * InnerOpen, which may prompt for passwords, then loads the info dictionary, the protection flag,
 * the permission bits and the viewer-preference bits in that order, because the permission step
 * reads the protection flag. The properties read and write those private fields, and most ignore
 * writes while no reader is loaded or, for permissions, while the file is unprotected. Save stamps
 * the fields into a temporary file, closes the reader, moves the result onto the chosen path and
 * reopens it with the owner password.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;

using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Globalization;

using GalaSoft.MvvmLight;

using PDFMiniTool.Helpers;
using PDFMiniTool.ViewModels;
using Unity;

namespace PDFMiniTool.Models
{
    /// <summary>
    /// 说明：修改自PDFDocumentExt
    /// 
    /// ViewerPreferences：
    /// 1. ViewerPreferences是PdfCatalog字典的一个子条目。前提是文档目录中含有ViewerPreferences，如果没有那么表示使用默认值。
    /// 2. 目录Catalog比较简单：必须具有Type=Catalog，必须包含pages指明一棵pages树，其他不必须。
    /// So：
    /// ViewerPreferences存储的只是**10个基本条目**，而不具有很多复杂条目如"Default"。一下这样一个条目是无效的。
    /// /ViewerPreferences <<
    ///         /DisplayDocTitle
    ///         /Direction
    ///         /PrintScaling
    ///         /Default
    ///          << In some cases, a conforming conforming reader may choose to reset preferences to their default values. If /Default is the first key of the dictionary, all prefer-
    ///             ences that follow shall be applied. If /Default is not the first key, all preferences prior to it shall not be applied, while those that follow shall be applied >>
    ///         /FitWindow
    /// >>
    ///
    /// ================================================
    /// iTextSharp's permission
    ///         AllowPrinting - Permits printing of the document
    ///         AllowDegradePrinting - Permits printing a representation of the document that might not faithfully represent the document's contents
    ///             e.g. printing the document at a very low resolution where letters might only be recognizable as blurry forms
    ///         AllowCopy - Permits extracting (copying) the text and graphics from the document
    ///         AllowScreenReaders - Permits extracting (copying) the text and graphics from the document by visually impaired persons
    ///         AllowModifyContents - Permits inserting, deleting, and rotating pages and creating outline items (bookmarks)
    ///         AllowModifyAnnotations - Permits adding or modifying text annotations and filling in interactive form fields (including signature fields)
    ///                         and, if AllowModifyContents is also permitted, creating or modifying interactive form fields (including signature fields)
    ///         AllowFillIn - Permits filling in (non-signature) interactive form fields, even if AllowModifyAnnotations is disabled
    ///         AllowAssembly - Permits assembly: inserting, deleting, and rotating pages and creating outline items (bookmarks)
    /// </summary>
    public class PDFDocumentExt2 : IPDFDocumentExt, INotifyPropertyChanged
    {
        /// <summary>
        /// These masks split _pdfViewerPreferences into separate bit fields for page layout, page
        /// mode and non-full-screen page mode, so each property can replace its own field without
        /// touching the others. For example, a word of 0x41 holds 0x01 under the layout mask and
        /// 0x40 under the mode mask.
        /// </summary>
        const int VPPageLayoutMask = 0x3F;
        const int VPPageModeMask = 0xFC0;
        const int VPNonFullScreenPageModeMask = 0x3C0000;


        #region INotifyPropertyChanged
        /// <summary>
        /// Most setters raise this with their own property name, and RefreshProperties raises it
        /// for every bound property after a load or close.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The event is copied to a local before the null test, so a handler removed between the
        /// test and the call cannot lead to a null invocation. With no subscribers it does nothing.
        /// </summary>
        public void RaisePropertyChanged(string propertyname)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyname));
        }

        /// <summary>
        /// Many getters compute their value from the reader and private fields, which Open, Close
        /// and Save change without going through the setters, so this raises a change for each of
        /// them at once. IsBlocking is left out because its setter raises its own change.
        /// </summary>
        private void RefreshProperties()
        {
            RaisePropertyChanged("IsLoaded");
            RaisePropertyChanged("IsReadOnly");
            RaisePropertyChanged("IsProtected");
            RaisePropertyChanged("Title");
            RaisePropertyChanged("Author");
            RaisePropertyChanged("Subject");
            RaisePropertyChanged("Keywords");
            RaisePropertyChanged("FullPath");
            RaisePropertyChanged("ModifiedFullPath");
            RaisePropertyChanged("IsFullPathModified");
            RaisePropertyChanged("PdfVersion");
            RaisePropertyChanged("FileSize");
            RaisePropertyChanged("PageCount");
            RaisePropertyChanged("Producer");
            RaisePropertyChanged("CreationDate");
            RaisePropertyChanged("ModificationDate");
            RaisePropertyChanged("Creator");
            RaisePropertyChanged("PermitPrint");
            RaisePropertyChanged("PermitExtractContent");
            RaisePropertyChanged("PermitAccessibilityExtractContent");
            RaisePropertyChanged("PermitFullQualityPrint");
            RaisePropertyChanged("PermitAnnotations");
            RaisePropertyChanged("PermitFormsFill");
            RaisePropertyChanged("PermitAssembleDocument");
            RaisePropertyChanged("PermitModifyDocument");
            RaisePropertyChanged("PageLayout");
            RaisePropertyChanged("PageMode");
            RaisePropertyChanged("HideToolbar");
            RaisePropertyChanged("HideMenubar");
            RaisePropertyChanged("HideWindowUI");
            RaisePropertyChanged("CenterWindow");
            RaisePropertyChanged("DisplayDocTitle");
            RaisePropertyChanged("NonFullScreenPageMode");
            RaisePropertyChanged("FitPageMode");
            RaisePropertyChanged("PageMagnify");
        }
        #endregion

        #region property
        /// <summary>
        /// True while Open or Save is running, so a bound view can show a busy state. Each way out
        /// of those two methods sets it back to false, and only this class can set it.
        /// </summary>
        private bool _isBlocking ;
        public bool IsBlocking
        {
            get
            {
                return _isBlocking;
            }
            private set
            {
                _isBlocking = value;
                RaisePropertyChanged("IsBlocking");
            }
        }

        /// <summary>
        /// The loaded document. Null means nothing is open, and IsLoaded and most getters test for
        /// that before they touch it.
        /// </summary>
        private PdfReader _pdfReader;
        public bool IsLoaded
        {
            get
            {
                return _pdfReader != null;
            }
        }

        private string _fullPath;
        /// <summary>
        /// Setting the path also resets ModifiedFullPath to the same value, so IsFullPathModified
        /// is false right after Open.
        /// </summary>
        public string FullPath
        {
            get
            {
                return _fullPath;
            }
            set
            {
                _fullPath = value;
                ModifiedFullPath = value;
                RaisePropertyChanged("FullPath");
            }
        }

        private string _modifiedFullPath;
        /// <summary>
        /// Save writes its result here. A view can point it somewhere else to save under a new
        /// name, and Save then reopens the file from that place.
        /// </summary>
        public string ModifiedFullPath
        {
            get
            {
                return _modifiedFullPath;
            }
            set
            {
                _modifiedFullPath = value;
                RaisePropertyChanged("ModifiedFullPath");
                RaisePropertyChanged("IsFullPathModified");
            }
        }

        /// <summary>
        /// For example, FullPath "a.pdf" with ModifiedFullPath "b.pdf" gives true. The
        /// ModifiedFullPath setter raises this change, and that covers FullPath too, because the
        /// FullPath setter routes through it.
        /// </summary>
        public bool IsFullPathModified
        {
            get
            {
                return ModifiedFullPath != FullPath;
            }
        }

        /// <summary>
        /// InnerInitInfo takes this from the reader. The Title, Author and other info setters write
        /// into it by key, and Save gives it to the stamper as MoreInfo, which is how those edits
        /// reach the file.
        /// </summary>
        private System.util.INullValueDictionary<String, String> _pdfInfo;
        /// <summary>
        /// Holds permission bits as PdfWriter.ALLOW_* values. They are read from the reader only
        /// for encrypted files and are 0 otherwise. The Permit setters edit them, and Save passes
        /// them to SetEncryption.
        /// </summary>
        private int _pdfPermission;
        /// <summary>
        /// Decides whether Save encrypts its output. InnerProtectedInfo loads it from the reader's
        /// IsEncrypted, and InnerClose clears it.
        /// </summary>
        private bool _isProtected;

        public bool IsReadOnly
        {
            get
            {
                // A document that is not loaded counts as read-only, and so does one opened
                // without the full permissions that the owner password grants.
                return (!IsLoaded) || (!_pdfReader.IsOpenedWithFullPermissions);
            }
        }

        public bool IsProtected {
            get
            {
                return _isProtected;
            }
            set
            {
                // Writes are ignored while nothing is loaded. On a file that was not encrypted the
                // permission bits were loaded as 0, so turning protection on leaves every Permit
                // property false until it is set. While this is false, each Permit getter returns
                // false and each Permit setter does nothing.
                if (!IsLoaded)
                    return;

                _isProtected = value;
                RaisePropertyChanged("IsProtected");
            }
        }

        public string PdfVersion {
            get
            {
                // The reader's version value is formatted into a localized resource string. The
                // result is empty when nothing is loaded.
                return IsLoaded ? String.Format(Resources.Resources.PdfVersionInfo, _pdfReader.PdfVersion) : ""; 
            }
        }


        public string Title 
        {
            get
            {
                return this.GetInfoFromDictionary(PdfName.Title);
            }
            set 
            {
                if (!IsLoaded)
                    return;

                // The value is written under the decoded key, the same form GetInfoFromDictionary
                // reads, so the getter returns the new value at once.
                _pdfInfo[this.GetPdfName(PdfName.Title)] = value;
                RaisePropertyChanged("Title");
            }
        }

        public string Author 
        {
            get
            {
                return this.GetInfoFromDictionary(PdfName.Author);
            }
            set 
            {
                if (!IsLoaded)
                    return;

                _pdfInfo[this.GetPdfName(PdfName.Author)] = value;
                RaisePropertyChanged("Author");
            }
        }

        public string Keywords 
        { 
            get 
            {
                return this.GetInfoFromDictionary(PdfName.Keywords);
            }

            set
            {
                if (!IsLoaded)
                    return;

                _pdfInfo[this.GetPdfName(PdfName.Keywords)] = value;
                RaisePropertyChanged("Keywords");
            }
        }

        public string Subject 
        { 
            get
            {
                return this.GetInfoFromDictionary(PdfName.Subject);
            }
            set 
            {
                if (!IsLoaded)
                    return;

                _pdfInfo[this.GetPdfName(PdfName.Subject)] = value;
                RaisePropertyChanged("Subject");
            }
        }

        public string Producer  
        { 
            get
            {
                return this.GetInfoFromDictionary(PdfName.Producer);
            }
            // Only Open and Save set this. Open appends the tool suffix, and Save overwrites the
            // value before it stamps.
            private set 
            {
                if (!IsLoaded)
                    return;

                _pdfInfo[this.GetPdfName(PdfName.Producer)] = value;
                RaisePropertyChanged("Producer");
            }
        }

        public string Creator   
        { 
            get
            {
                return this.GetInfoFromDictionary(PdfName.Creator);
            }
            private set 
            {
                if (!IsLoaded)
                    return;

                _pdfInfo[this.GetPdfName(PdfName.Creator)] = value;
                RaisePropertyChanged("Creator");
            }
        }

        public DateTime? CreationDate 
        {
            get 
            {
                if (!IsLoaded)
                    return null;

                // A missing info entry, or one whose lookup throws, comes back as an empty string.
                // That maps to null here, and no parse is attempted.
                String dateTime = GetInfoFromDictionary(PdfName.Creationdate);
                if (String.IsNullOrEmpty(dateTime))
                    return null;
                else
                    return PdfDate.Decode(dateTime);
            }
        }

        public DateTime? ModificationDate 
        {
            get 
            {
                if (!IsLoaded)
                    return null;

                String dateTime = GetInfoFromDictionary(PdfName.Moddate);
                if (String.IsNullOrEmpty(dateTime))
                    return null;
                else
                    return PdfDate.Decode(dateTime);
            }
        }

        public int? FileSize { 
            get 
            {
                if (!IsLoaded)
                    return null;
                // Null means no document is loaded, not an empty file.
                return _pdfReader.FileLength;
            }
        }

        public string PageCount { 
            get 
            {
                if (!IsLoaded)
                    return "";

                // Returned as text, and as an empty string rather than zero when nothing is
                // loaded.
                int count = _pdfReader.NumberOfPages;
                return count.ToString(CultureInfo.CurrentCulture.NumberFormat);
            }
        }

        public bool PermitPrint 
        { 
            get 
            {
                if (!IsProtected)
                    return false;
                // Only the degraded-printing bit is tested, so this reads true at either print
                // level. PermitFullQualityPrint needs both printing bits.
                return (_pdfPermission & PdfWriter.ALLOW_DEGRADED_PRINTING) != 0;
            } 
            set 
            {
                if (!IsProtected)
                    return;

                if (value)
                    _pdfPermission |= PdfWriter.ALLOW_DEGRADED_PRINTING;
                else
                {
                    // Only the degraded bit is cleared here, and the full-printing bit keeps its
                    // value.
                    _pdfPermission &= (~PdfWriter.ALLOW_DEGRADED_PRINTING);
                }
                RaisePropertyChanged("PermitPrint");
            }
        }

        public bool PermitExtractContent
        {
            get 
            {
                if (!IsProtected)
                    return false;
                return (_pdfPermission & PdfWriter.ALLOW_COPY) != 0; 
            }
            set
            {
                if (!IsProtected)
                    return;

                if (value)
                    _pdfPermission |= PdfWriter.ALLOW_COPY;
                else
                {
                    _pdfPermission &= (~PdfWriter.ALLOW_COPY);
                }
                RaisePropertyChanged("PermitExtractContent" );
            }
        }

        public bool PermitAccessibilityExtractContent 
        {
            get 
            {
                if (!IsProtected)
                    return false;
                return (_pdfPermission & PdfWriter.ALLOW_SCREENREADERS) != 0; 
            }
            set
            {
                if (!IsProtected)
                    return;

                if (value)
                    _pdfPermission |= PdfWriter.ALLOW_SCREENREADERS;
                else
                {
                    _pdfPermission &= (~PdfWriter.ALLOW_SCREENREADERS);
                }
                RaisePropertyChanged("PermitAccessibilityExtractContent" );
            }
        }

        public bool PermitFullQualityPrint
        {
            get
            {
                if (!IsProtected)
                    return false;
                // True only when both printing bits are set. A word with only
                // ALLOW_DEGRADED_PRINTING set gives false here and true for PermitPrint.
                return (_pdfPermission & (PdfWriter.ALLOW_PRINTING | PdfWriter.ALLOW_DEGRADED_PRINTING)) == (PdfWriter.ALLOW_PRINTING | PdfWriter.ALLOW_DEGRADED_PRINTING); 
            }
            set
            {
                if (!IsProtected)
                    return;

                if (value)
                    _pdfPermission |= (PdfWriter.ALLOW_PRINTING | PdfWriter.ALLOW_DEGRADED_PRINTING);
                else
                {
                    // Clearing removes both printing bits, which also turns PermitPrint off. That
                    // is why this setter raises both changes.
                    _pdfPermission &= (~(PdfWriter.ALLOW_PRINTING | PdfWriter.ALLOW_DEGRADED_PRINTING));
                }
                RaisePropertyChanged("PermitFullQualityPrint");
                RaisePropertyChanged("PermitPrint");
            }
        }

        public bool PermitAnnotations 
        {
            get 
            {
                if (!IsProtected)
                    return false;
                return (_pdfPermission & PdfWriter.ALLOW_MODIFY_ANNOTATIONS) != 0; 
            } 
            set
            {
                if (!IsProtected)
                    return;

                if (value)
                    _pdfPermission |= PdfWriter.ALLOW_MODIFY_ANNOTATIONS;
                else
                {
                    _pdfPermission &= (~PdfWriter.ALLOW_MODIFY_ANNOTATIONS);
                }
                RaisePropertyChanged("PermitAnnotations");
            }
        }

        public bool PermitFormsFill 
        {
            get 
            {
                if (!IsProtected)
                    return false;
                return (_pdfPermission & PdfWriter.ALLOW_FILL_IN) != 0; 
            }
            set 
            {
                if (!IsProtected)
                    return;

                if (value)
                    _pdfPermission |= PdfWriter.ALLOW_FILL_IN;
                else
                {
                    _pdfPermission &= (~PdfWriter.ALLOW_FILL_IN);
                }
                RaisePropertyChanged("PermitFormsFill");
            }
        }

        public bool PermitAssembleDocument 
        { 
            get 
            {
                if (!IsProtected)
                    return false;
                return (_pdfPermission & PdfWriter.ALLOW_ASSEMBLY) != 0; 
            } 
            set 
            {
                if (!IsProtected)
                    return;

                if (value)
                    _pdfPermission |= PdfWriter.ALLOW_ASSEMBLY;
                else
                {
                    _pdfPermission &= (~PdfWriter.ALLOW_ASSEMBLY);
                }
                RaisePropertyChanged("PermitAssembleDocument");
            }
        }

        public bool PermitModifyDocument
        {
            get 
            {
                if (!IsProtected)
                    return false;
                return (_pdfPermission & PdfWriter.ALLOW_MODIFY_CONTENTS) != 0; 
            }
            set 
            {
                if (!IsProtected)
                    return;

                if (value)
                    _pdfPermission |= (PdfWriter.ALLOW_MODIFY_CONTENTS | 0x01);
                else
                {
                    _pdfPermission &= (~PdfWriter.ALLOW_MODIFY_CONTENTS);
                }
                RaisePropertyChanged("PermitModifyDocument");
            }
        }

        /// <summary>
        /// Save passes these two to SetEncryption. InnerOpen records them from the password the
        /// file opened with, and InnerClose resets both to empty strings.
        /// </summary>
        public string UserPassword { get; set; }
        public string OwnerPassword { get; set; }
        #endregion

        #region Viewer prefences
        /// <summary>
        /// 对应/ViewerPreferences子条目
        /// 1. ViewerPreferences是PdfCatalog字典的一个子条目。前提是文档目录中含有ViewerPreferences，如果没有那么表示使用默认值。
        /// 2. 目录Catalog比较简单：必须具有Type=Catalog，必须包含pages指明一棵pages树，常见条目Type="Catalog", Pages（Pages object指明一棵pages树）, 
        ///     PageLayout、PageMode、Outlines、Threads、OpenAction、Names、URI、ViewerPreferences.
        /// 3. ViewerPreferences的子条目和page mode相同(HideToolbar,HideMenubar,HideWindowsUI,CenterWindow,DisplayDocTitle)
        /// 
        /// UseOutlines or UseOC ==> 无法在iTextSharp中实现。
        /// </summary>
        private int _pdfViewerPreferences;
        public VPPageLayout PageLayout
        {
            get
            {
                // With no document, or with a zero layout field, this reports single page, so a
                // file with no layout flag reads the same as one set to single page.
                if (!IsLoaded)
                    return VPPageLayout.VPPLSinglePage;
                else
                    if ((_pdfViewerPreferences & VPPageLayoutMask) == 0)
                        return VPPageLayout.VPPLSinglePage;
                    else
                        return (VPPageLayout)(_pdfViewerPreferences & VPPageLayoutMask);
            }
            set
            {
                if (!IsLoaded)
                    return;

                // The setter clears the layout bits and then ORs in the enum's integer, so every
                // bit outside the layout mask keeps its value.
                _pdfViewerPreferences &= ~(VPPageLayoutMask);
                _pdfViewerPreferences |= (int)value;
                RaisePropertyChanged("PageLayout");
            }
        }

        public VPPageMode PageMode
        {
            get
            {
                // A zero mode field reads as UseNone, whether it was never set or was loaded that
                // way.
                if (!IsLoaded)
                    return VPPageMode.VPPMUseNone;
                else
                    if ((_pdfViewerPreferences & VPPageModeMask) == 0)
                        return VPPageMode.VPPMUseNone;
                    else
                        return (VPPageMode)(_pdfViewerPreferences & VPPageModeMask);
            }
            set
            {
                if (!IsLoaded)
                    return;

                _pdfViewerPreferences &= ~(VPPageModeMask);
                _pdfViewerPreferences |= (int)value;
                RaisePropertyChanged("PageMode");
            }
        }

        public bool HideToolbar
        {
            get
            {
                // Each window flag is one bit of _pdfViewerPreferences. Setting it ORs the bit in,
                // and clearing it ANDs with the bit's complement, so turning HideToolbar off
                // leaves HideMenubar unchanged.
                if (!IsLoaded)
                    return false;
                else
                    return ((_pdfViewerPreferences & PdfWriter.HideToolbar) == PdfWriter.HideToolbar);
            }
            set
            {
                if (!IsLoaded)
                    return;

                if (value)
                    _pdfViewerPreferences |= PdfWriter.HideToolbar;
                else
                    _pdfViewerPreferences &= ~PdfWriter.HideToolbar;
                RaisePropertyChanged("HideToolbar");
            }
        }

        public bool HideMenubar
        {
            get
            {
                if (!IsLoaded)
                    return false;
                else
                    return ((_pdfViewerPreferences & PdfWriter.HideMenubar) == PdfWriter.HideMenubar);
            }
            set
            {
                if (!IsLoaded)
                    return;

                if (value)
                    _pdfViewerPreferences |= PdfWriter.HideMenubar;
                else
                    _pdfViewerPreferences &= ~PdfWriter.HideMenubar;
                RaisePropertyChanged("HideMenubar");
            }
        }

        public bool HideWindowUI
        {
            get
            {
                // Like the other window flags, this reads false when nothing is loaded, whatever
                // the file holds.
                if (!IsLoaded)
                    return false;
                else
                    return ((_pdfViewerPreferences & PdfWriter.HideWindowUI) == PdfWriter.HideWindowUI);
            }
            set
            {
                if (!IsLoaded)
                    return;

                if (value)
                    _pdfViewerPreferences |= PdfWriter.HideWindowUI;
                else
                    _pdfViewerPreferences &= ~PdfWriter.HideWindowUI;
                RaisePropertyChanged("HideWindowUI");
            }
        }

        public bool CenterWindow
        {
            get
            {
                if (!IsLoaded)
                    return false;
                else
                    return ((_pdfViewerPreferences & PdfWriter.CenterWindow) == PdfWriter.CenterWindow);
            }
            set
            {
                if (!IsLoaded)
                    return;

                if (value)
                    _pdfViewerPreferences |= PdfWriter.CenterWindow;
                else
                    _pdfViewerPreferences &= ~PdfWriter.CenterWindow;
                RaisePropertyChanged("CenterWindow");
            }
        }

        public bool DisplayDocTitle
        {
            get
            {
                if (!IsLoaded)
                    return false;
                else
                    return ((_pdfViewerPreferences & PdfWriter.DisplayDocTitle) == PdfWriter.DisplayDocTitle);
            }
            set
            {
                if (!IsLoaded)
                    return;

                if (value)
                    _pdfViewerPreferences |= PdfWriter.DisplayDocTitle;
                else
                    _pdfViewerPreferences &= ~PdfWriter.DisplayDocTitle;
                RaisePropertyChanged("DisplayDocTitle");
            }
        }

        public VPNonFullScreenPageMode NonFullScreenPageMode
        {
            get
            {
                // InnerViewerPreferencesInfo fills this field from the catalog's
                // /ViewerPreferences dictionary. The getter reads it through its own mask, and the
                // setter replaces the whole field.
                if (!IsLoaded)
                    return VPNonFullScreenPageMode.VPNFSPMUseNone;
                else
                    if ((_pdfViewerPreferences & VPNonFullScreenPageModeMask) == 0)
                        return VPNonFullScreenPageMode.VPNFSPMUseNone;
                    else
                        return (VPNonFullScreenPageMode)(_pdfViewerPreferences & VPNonFullScreenPageModeMask);
            }
            set
            {
                if (!IsLoaded)
                    return;

                _pdfViewerPreferences &= ~(VPNonFullScreenPageModeMask);
                _pdfViewerPreferences |= (int)value;
                RaisePropertyChanged("NonFullScreenPageMode");
            }
        }

        /// <summary>
        /// 对应open action
        /// A destination to be displayed or an action to be performed when the document is opened. The value is either an array defining a destination or a dictionary defining an action.
        /// Destination: An array defining a destination (see Section 8.2.1: Destinations) in the document to be used as the initial value of the current view
        /// Action: A dictionary for an 'Action' value to be performed when the document is opened.
        /// </summary>
        private VPFitPageMode _pdfFitPageMode = VPFitPageMode.VPFPMDefault;
        /// <summary>
        /// Zoom as a percentage, where 100 stands for a zoom of 1.0. It is read and written only
        /// for XYZ destinations.
        /// </summary>
        private float _pdfMagnify = 100.0f;
        /// <summary>
        /// Loaded from the catalog's /OpenAction and written back by Save as a destination on page
        /// 1. A file with no readable action gets VPFPMDefault, which Save writes as /FitB.
        /// </summary>
        public VPFitPageMode FitPageMode
        {
            get
            {
                if (!IsLoaded)
                    return VPFitPageMode.VPFPMDefault;
                return _pdfFitPageMode;
            }
            set
            {
                if (!IsLoaded)
                    return;

                _pdfFitPageMode = value;
                RaisePropertyChanged("FitPageMode");
            }
        }

        /// <summary>
        /// 将百分比形式转化为 [0.0833 - 64] 之间的浮点数
        /// 在open action的dest部分
        /// 明确一点：只有在dest对象中，类型为XYZ的情况下，这个参数才有效
        /// </summary>
        public float PageMagnify
        {
            get
            {
                if (!IsLoaded)
                    return 100.0f;
                return _pdfMagnify;
            }
            set
            {
                if (!IsLoaded)
                    return;

                // The value is clamped to between 8.33 and 6400 percent, so after Save divides by
                // 100 the zoom lies between 0.0833 and 64. For example, 10000 becomes 6400 and 5
                // becomes 8.33.
                if (value > 6400.0f) value = 6400.0f;
                if (value < 8.33f) value = 8.33f;

                _pdfMagnify = value;
                RaisePropertyChanged("PageMagnify");
            }
        }
        #endregion

        #region Access Info
        private string GetPdfName(PdfName name)
        {
            // The text form of a PdfName carries a leading slash, and DecodeName removes it along
            // with any escapes. PdfName.Title becomes "Title", the key form the info dictionary
            // uses.
            return PdfName.DecodeName(name.ToString());
        }

        private String GetInfoFromDictionary(PdfName key)
        {
            try
            {
                // Returns an empty string when nothing is loaded or when the lookup throws, so the
                // bound getters never throw from here.
                return IsLoaded ? _pdfInfo[this.GetPdfName(key)] : "";
            }
            catch (Exception)
            {
                return "";
            }
        }
        #endregion

        #region File I/O
        public PDFDocumentExt2()
        {
            // Both passwords start as empty strings, not null, so Save always has strings to pass.
            UserPassword = "";
            OwnerPassword = "";
        }

        public bool Open(String path, String password)
        {
            // A missing file is reported in a message box, and the method returns false before
            // IsBlocking is changed.
            if (!File.Exists(path))
            {
                MessageBox.Show(String.Format(Resources.Resources.MsgBox_MissingFile, path), Resources.Resources.MsgBox_Title_ErrorOpenFile, MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            try
            {
                IsBlocking = true;

                // When InnerOpen fails it has already closed any reader, so the refresh shows the
                // empty state.
                if (!this.InnerOpen(path, password))
                {
                    this.RefreshProperties();
                    IsBlocking = false;
                    return false;
                }

                // The order matters. The protection step sets IsProtected, which needs a loaded
                // reader, and the permission step reads IsProtected, so it must come after.
                this.InnerInitInfo();
                this.InnerProtectedInfo();
                this.InnerPermissionInfo();
                this.InnerViewerPreferencesInfo();

                // The comparison is exact, so any other producer gets "; PDFMiniTool" appended,
                // including one that already ends with it. A null or empty producer becomes ";
                // PDFMiniTool".
                if (this.Producer != "PDFMiniTool")
                    this.Producer = this.Producer + "; PDFMiniTool";

                // Setting the path after loading also resets ModifiedFullPath to the path just
                // opened.
                this.FullPath = path;   // notify UI

                this.RefreshProperties();
               
                IsBlocking = false;
                return true;
            }
            catch (Exception)
            {
                // An exception from the load steps clears the busy flag and is rethrown to the
                // caller. No close is done here, so any reader that loaded stays open.
                IsBlocking = false;
                throw;
            }
        }

        private bool InnerOpen(String path, String password)
        {
            // Nothing is loaded from here on, so _pdfReader is still null if the first constructor
            // below throws.
            this.InnerClose();

            try
            {
                if (password != null)
                {
                    // The password is turned into bytes with the encoding from LocalStore, the
                    // same encoding InnerRecordOwnerPassword uses to decode the computed user
                    // password.
                    _pdfReader = new PdfReader(path, LocalStore.GetInstance().EncodingForConvert.GetBytes(password));
                    // A reader that opened without full permissions is kept, its password recorded as
                    // the user password. The loop below then skips the password dialog and goes
                    // straight to the full-permissions question. With full permissions the
                    // password is the owner password, and the user password it unlocks is recorded
                    // too, as in the loop.
                    if (!_pdfReader.IsOpenedWithFullPermissions)
                        this.UserPassword = password;
                    else
                    {
                        this.InnerRecordOwnerPassword(password);
                        return true;
                    }
                }
                else
                {
                    // Without a password, a file that opens with full permissions is done. A file
                    // that opens with limited permissions falls through to the loop, and the
                    // reader is kept.
                    _pdfReader = new PdfReader(path);
                    if (_pdfReader.IsOpenedWithFullPermissions)
                        return true;
                }
            }
            catch (BadPasswordException)
            {
                //  本来在这里套子循环也是一种解决思路，但是不可以啊；
            }
            catch(Exception ex)
            {
                // Any failure other than a wrong password shows its message and ends with nothing
                // loaded.
                MessageBox.Show(ex.Message, Resources.Resources.MsgBox_Title_ErrorOpenFile, MessageBoxButton.OK, MessageBoxImage.Hand);
                this.InnerClose();
                return false;
            }

            // Holds the password last typed into the dialog. It stays empty when the loop starts
            // with a reader already open.
            String opwd = "";
            // Each pass either prompts for a password, when no reader is open, or decides what to
            // do with the reader that is open. The loop ends only by returning, either on success
            // or when the user gives up.
            while (true)
            {
                if (_pdfReader == null)
                {
                    PasswordDialog passwordDialog = new PasswordDialog();
                    passwordDialog.Prompt = String.Format(Resources.Resources.Prompt_Password, path);
                    bool? result = passwordDialog.ShowDialog();
                    // A dialog that is closed or cancelled counts as giving up, and nothing stays
                    // loaded.
                    if (!(result.HasValue && result.Value == true))
                    {
                        this.InnerClose();
                        return false;
                    }
                    opwd = passwordDialog.Password;

                    try
                    {
                        _pdfReader = new PdfReader(path, LocalStore.GetInstance().EncodingForConvert.GetBytes(opwd));
                    }
                    catch (BadPasswordException)
                    {
                        // A wrong password brings the dialog back, and the reader stays null.
                        continue;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, Resources.Resources.MsgBox_Title_ErrorOpenFile, MessageBoxButton.OK, MessageBoxImage.Hand);
                        this.InnerClose();
                        return false;
                    }
                } // else pdfReader != null

                // Limited permissions mean the file opened without the owner password. Yes keeps
                // this read-only view, No closes it and asks again, hoping for the owner password,
                // and Cancel gives up.
                if (!_pdfReader.IsOpenedWithFullPermissions)
                {
                    MessageBoxResult mboxResult = MessageBox.Show(Resources.Resources.Password_Owner_FullPermission_Sub, Resources.Resources.MsgBox_Title_ErrorOpenFile, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                    if (mboxResult == MessageBoxResult.Yes) {
                        // 打开后以open密码再次打开
                        this.FullPath = path;
                        this.UserPassword = opwd;
                        return true;
                    }
                    else if (mboxResult == MessageBoxResult.No) {
                        // 打开后以owner密码再次打开
                        _pdfReader.Close();
                        // Setting the reader to null makes the next pass show the password dialog
                        // again.
                        _pdfReader = null;
                        continue;
                    }
                    else {
                        this.InnerClose();
                        return false;
                    }
                }
                else {
                    // A password that gives full permissions is kept as the owner password, with
                    // the user password it unlocks. Save passes both to SetEncryption and reopens
                    // with the owner one.
                    this.InnerRecordOwnerPassword(opwd);
                    return true;
                }
                
            } // end while(true)
        }

        /// <summary>
        /// Records a password that opened the file with full permissions as the owner password,
        /// and the user password it unlocks (empty when the file has none) as the user password.
        /// A file that is not encrypted unlocks none, and UserPassword stays as it is.
        /// </summary>
        private void InnerRecordOwnerPassword(String password)
        {
            this.OwnerPassword = password;
            byte[] computedUserPassword = _pdfReader.ComputeUserPassword();
            if (computedUserPassword != null)
                this.UserPassword = LocalStore.GetInstance().EncodingForConvert.GetString(computedUserPassword);
        }

        private bool InnerInitInfo()
        {
            // Each of these load steps returns false only when nothing is loaded, and Open does
            // not use the result.
            if (!IsLoaded)
                return false;
            _pdfInfo = _pdfReader.Info;
            return true;
        }

        private bool InnerProtectedInfo()
        {
            if (!IsLoaded)
                return false;
            // The value goes through the property setter, which does nothing unless a reader is
            // loaded.
            this.IsProtected = _pdfReader.IsEncrypted();
            return true;
        }

        private bool InnerPermissionInfo()
        {
            if (!IsLoaded)
                return false;
            // Unencrypted files get 0, so every Permit getter reads false until protection and
            // permissions are set by hand.
            _pdfPermission = IsProtected ? _pdfReader.Permissions : 0x00;
            return true;
        }

        private bool InnerViewerPreferencesInfo()
        {
            if (!IsLoaded)
                return false;
            // Starts from the flags iTextSharp reports. It then adds the window flags set to true
            // and the non-full-screen mode found in the catalog's /ViewerPreferences dictionary.
            _pdfViewerPreferences = _pdfReader.SimpleViewerPreferences;
            PdfDictionary catalog = _pdfReader.Catalog;

            // A catalog without /ViewerPreferences keeps only the flags the reader reported.
            PdfDictionary vpref = catalog.GetAsDict(PdfName.Viewerpreferences);
            if (vpref != null)
            {
                // The null-conditional gives null for a missing or non-boolean entry, and null ==
                // true is false, so only an explicit true sets a flag. A false entry never clears
                // a flag already in the reader's word.
                if (vpref.GetAsBoolean(PdfName.Hidetoolbar)?.BooleanValue == true)
                    _pdfViewerPreferences |= PdfWriter.HideToolbar;
                if (vpref.GetAsBoolean(PdfName.Hidemenubar)?.BooleanValue == true)
                    _pdfViewerPreferences |= PdfWriter.HideMenubar;
                if (vpref.GetAsBoolean(PdfName.Hidewindowui)?.BooleanValue == true)
                    _pdfViewerPreferences |= PdfWriter.HideWindowUI;
                if(vpref.GetAsBoolean(PdfName.Centerwindow)?.BooleanValue == true)
                    _pdfViewerPreferences |= PdfWriter.CenterWindow;
                if (vpref.GetAsBoolean(PdfName.Displaydoctitle)?.BooleanValue == true)
                    _pdfViewerPreferences |= PdfWriter.DisplayDocTitle;

                if (vpref.Contains(PdfName.Nonfullscreenpagemode))
                {
                    // A name other than the four listed adds no bit, and the field stays as the
                    // reader reported it.
                    PdfName mode = vpref.GetAsName(PdfName.Nonfullscreenpagemode);
                    if (mode.CompareTo(PdfName.Usenone) == 0)
                        _pdfViewerPreferences |= PdfWriter.NonFullScreenPageModeUseNone;
                    else if (mode.CompareTo(PdfName.Useoutlines) == 0)
                        _pdfViewerPreferences |= PdfWriter.NonFullScreenPageModeUseOutlines;
                    else if (mode.CompareTo(PdfName.Usethumbs) == 0)
                        _pdfViewerPreferences |= PdfWriter.NonFullScreenPageModeUseThumbs;
                    else if (mode.CompareTo(PdfName.Useoc) == 0)
                        _pdfViewerPreferences |= PdfWriter.NonFullScreenPageModeUseOC;
                }
            }

            // The open action is read only as a dictionary. If GetAsDict returns null, for example
            // when the entry is a bare destination array, the fit mode and zoom keep the defaults
            // InnerClose left.
            PdfDictionary openaction = catalog.GetAsDict(PdfName.Openaction);
            if (openaction != null)
            {
                // Only a GoTo action with a /D destination array is read. In that array element 0
                // is the page and element 1 the fit type. A named destination gives no array, and
                // the fit mode and zoom keep their defaults.
                if (openaction.Contains(PdfName.S) && (openaction.GetAsName(PdfName.S).CompareTo(PdfName.Goto) == 0))
                {
                    if (openaction.Contains(PdfName.D))
                    {
                        PdfArray destination = openaction.GetAsArray(PdfName.D);
                        PdfName fitmode = destination?[1] as PdfName;
                        if (fitmode != null)
                        {
                            // Loading and saving map the same pairs: FitB with Default, FitH with
                            // Width, FitV with Height, Fit with Page and XYZ with Magnify. Any
                            // other fit type leaves the default unchanged.
                            if (fitmode.CompareTo(PdfName.Fitb) == 0)
                                _pdfFitPageMode = VPFitPageMode.VPFPMDefault;
                            else if (fitmode.CompareTo(PdfName.Fith) == 0)
                                _pdfFitPageMode = VPFitPageMode.VPFPMWidth;
                            else if (fitmode.CompareTo(PdfName.Fitv) == 0)
                                _pdfFitPageMode = VPFitPageMode.VPFPMHeight;
                            else if (fitmode.CompareTo(PdfName.Fit) == 0)
                                _pdfFitPageMode = VPFitPageMode.VPFPMPage;
                            else if (fitmode.CompareTo(PdfName.Xyz) == 0)
                            {
                                _pdfFitPageMode = VPFitPageMode.VPFPMMagnify;
                                // For /XYZ the array is [page /XYZ left top zoom], so index 4
                                // holds the zoom, and 1.25 becomes 125 percent. A zoom that is
                                // null or not a number falls back to 100.
                                PdfNumber number = destination[4] as PdfNumber;
                                if(number != null)
                                    _pdfMagnify = number.FloatValue * 100;
                                else
                                    _pdfMagnify = 100.0f;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// iTextSharp is not good at AES-256，原因：无法获知
        ///     1）加密字典条目Encrypt键值的类型，字典条目的的键情况（我无法获知加密字典的Standard字典的条目是什么）， 进而无法控制。
        ///     2）无法设置加密字典的Standard字典的条目。
        ///     3）无法控制XMP元数据的加密，哪怕AES256。
        /// 必须事先保证已经加载。
        /// </summary>
        /// <returns>保存成功返回true，否则返回false</returns>
        public bool Save()
        {
            try
            {
                IsBlocking = true;

                // The producer is set before _pdfInfo is handed to the stamper below, so the saved
                // info names this tool as producer.
                this.Producer = "PDFMiniTool";

                // The stamper writes to a separate temporary file because the reader still reads
                // the source. The target is replaced only after InnerClose has released the
                // reader.
                string outputFilePath = FileStreamUtility.GetRandomFileName();
                PdfStamper stamper = new PdfStamper(_pdfReader, new System.IO.FileStream(outputFilePath, FileMode.Create));
                
                stamper.MoreInfo = _pdfInfo;
                // Layout, page mode, non-full-screen mode and window flags all go to the stamper
                // as this one combined word.
                stamper.ViewerPreferences = _pdfViewerPreferences;
                
                // OpenAction
                PdfDestination dest = null;
                switch (FitPageMode)
                {
                    case VPFitPageMode.VPFPMDefault:
                        dest = new PdfDestination(PdfDestination.FITB);
                        break;
                    case VPFitPageMode.VPFPMPage:
                        dest = new PdfDestination(PdfDestination.FIT);
                        break;
                    case VPFitPageMode.VPFPMWidth:
                        // FitH takes a top coordinate, and the height of page 1, with rotation
                        // applied, is passed as that top.
                        dest = new PdfDestination(PdfDestination.FITH, _pdfReader.GetPageSizeWithRotation(1).Height);
                        break;
                    case VPFitPageMode.VPFPMHeight:
                        // FitV takes a left coordinate, and 0 is passed.
                        dest = new PdfDestination(PdfDestination.FITV, 0f);
                        break;
                    case VPFitPageMode.VPFPMMagnify:
                        // The zoom is the percentage divided by 100, so 150 becomes 1.5. Left and
                        // top are passed as -1.
                        dest = new PdfDestination(PdfDestination.XYZ, -1, -1, _pdfMagnify / 100);
                        break;
                }
                // dest stays null only when FitPageMode matches none of the cases above, and then
                // no open action is written.
                if (dest != null)
                {
                    // The action always targets page 1, whatever page the loaded action named.
                    PdfAction actionJump = PdfAction.GotoLocalPage(1, dest, stamper.Writer);
                    stamper.Writer.SetOpenAction(actionJump);
                }

                // File Open Encrypt
                if (IsProtected)
                {
                    // Encryption is written only while protection is on. It uses the user and
                    // owner passwords, as InnerOpen recorded them from the owner password or as
                    // set since, and the edited permission bits.
                    stamper.SetEncryption(true, UserPassword, OwnerPassword, _pdfPermission);
                }
                // Closing the stamper finishes writing the temporary file.
                stamper.Close();

                // The chosen destination; unchanged, it is the open file, which is overwritten.
                string targetPath = ModifiedFullPath;
                // Both values are read before InnerClose, because InnerClose resets both paths and
                // both passwords to empty strings.
                string reopenPassword = OwnerPassword;

                // release source reader.
                this.InnerClose();

                // When the two paths share a root, ReplaceOutWithInFile is used. Otherwise the
                // target is deleted and the temporary file is moved onto it with File.Move.
                if (Path.GetPathRoot(targetPath) == Path.GetPathRoot(outputFilePath))
                {
                    FileStreamUtility.ReplaceOutWithInFile(outputFilePath, targetPath, null);
                }
                else
                {
                    FileStreamUtility.DeleteFileWithWaiting(targetPath);
                    System.IO.File.Move(outputFilePath, targetPath);
                }

                IsBlocking = false;
                // Reopening reloads every field from the saved file and raises the change
                // notifications. It passes the owner password captured above, so an encrypted
                // result opens with it again, and InnerOpen records the user password it unlocks.
                this.Open(targetPath, reopenPassword);  // notify
                // Save returns true once the file is in place, whatever the reopen above returned.
                return true;
            }
            catch (Exception e)
            {
                // Failures while stamping or moving are shown and reported as false. If the
                // failure came after InnerClose, nothing is loaded any more.
                MessageBox.Show(e.Message, Resources.Resources.MsgBox_ErrorWriteFile, MessageBoxButton.OK, MessageBoxImage.Hand);
                IsBlocking = false;
                return false;
            }
        }


        public void Close()
        {
            // InnerClose only resets the fields. RefreshProperties then tells the view that every
            // derived value has changed.
            this.InnerClose();
            this.RefreshProperties();
        }

        private void InnerClose()
        {
            // Returns at once when nothing is loaded, so in that case the passwords and FullPath
            // keep their values.
            if (!IsLoaded)
                return;

            _pdfReader.Close();
            _pdfReader = null;
            _pdfInfo = null;
            _pdfPermission = 0;
            _isProtected = false;
            _pdfViewerPreferences = 0;
            // The open-action fields are reset to their defaults so that the next file, if it has
            // no readable action, does not inherit the old fit mode or zoom.
            _pdfFitPageMode = VPFitPageMode.VPFPMDefault;
            _pdfMagnify = 100.0f;
            OwnerPassword = "";
            UserPassword = "";
            // Going through the setter also empties ModifiedFullPath and raises the path changes.
            FullPath = "";
        }
        #endregion
    }
}
