/*
 * Declares the contract for a bindable PDF document model. It covers load state, file paths,
 * metadata, permissions and passwords, and viewer preferences, and it reports changes through
 * PropertyChanged. Open takes a path and a password, and both Open and Save report success as a
 * bool. The four enums supply the typed values for the viewer preference properties.
 */
using System;
using System.ComponentModel;

namespace PDFMiniTool.Models
{
    /// <summary>
    /// Callers can assign members that have setters; getter-only members such as Producer,
    /// PdfVersion and FileSize can only be read through this interface.
    /// </summary>
    public interface IPDFDocumentExt
    {
        event PropertyChangedEventHandler PropertyChanged;

        #region behavior
        bool IsBlocking { get; }
        bool IsLoaded { get; }
        #endregion
        #region general info
        string FullPath { get; set; }
        string ModifiedFullPath { get; set; }
        bool IsFullPathModified { get; }
        bool IsReadOnly { get; }
        bool IsProtected { get; set; }
        string PdfVersion { get; }
        #endregion
        #region metadata
        string Title { get; set; }
        string Author { get; set; }
        string Keywords { get; set; }
        string Subject { get; set; }
        string Producer { get; }
        string Creator { get; }
        DateTime? CreationDate { get; }
        DateTime? ModificationDate { get; }
        int? FileSize { get; }
        string PageCount { get; }
        #endregion
        #region permissions
        bool PermitPrint { get; set; }
        bool PermitExtractContent { get; set; }
        bool PermitAccessibilityExtractContent { get; set; }
        bool PermitFullQualityPrint { get; set; }
        bool PermitAnnotations { get; set; }
        bool PermitFormsFill { get; set; }
        bool PermitAssembleDocument { get; set; }
        bool PermitModifyDocument { get; set; }
        string UserPassword { get; set; }
        string OwnerPassword { get; set; }
        #endregion
        #region binding viewpreferences
        VPPageLayout PageLayout { get; set; }
        VPPageMode PageMode { get; set; }
        bool HideToolbar { get; set; }
        bool HideMenubar { get; set; }
        bool HideWindowUI { get; set; }
        bool CenterWindow { get; set; }
        bool DisplayDocTitle { get; set; }
        VPNonFullScreenPageMode NonFullScreenPageMode { get; set; }
        VPFitPageMode FitPageMode { get; set; }
        float PageMagnify { get; set; }
        #endregion

        /// <summary>
        /// Lets code outside the implementation raise PropertyChanged for any property name it
        /// passes.
        /// </summary>
        void RaisePropertyChanged(string propertyname);
        bool Open(string path, string password);
        bool Save();
        void Close();
    }

    /// <summary>
    /// Each member is a single bit. The bits of VPPageLayout (1 to 32), VPPageMode (64 to 2048) and
    /// VPNonFullScreenPageMode (0x40000 to 0x200000) never overlap, so values from all three can be
    /// ORed into one integer without collision.
    /// </summary>
    public enum VPPageLayout
    {
        VPPLSinglePage = 1,
        VPPLOneColumn = 2,
        VPPLTwoColumnLeft = 4,
        VPPLTwoColumnRight = 8,
        VPPLTwoPageLeft = 16,
        VPPLTwoPageRight = 32,
    }

    public enum VPPageMode
    {
        VPPMUseNone = 64,
        VPPMUseOutlines = 128,
        VPPMUseThumbs = 256,
        VPPMFullScreen = 512,
        VPPMUseOCG = 1024,
        VPPMUseAttachments = 2048
    }

    public enum VPNonFullScreenPageMode
    {
        VPNFSPMUseNone = 0x40000,
        VPNFSPMUseOutlines = 0x80000,
        VPNFSPMUseThumbs = 0x100000,
        VPNFSPMUseOC = 0x200000
    }

    /// <summary>
    /// These are sequential codes rather than bit flags, and no member has the value 4. ORing
    /// members gives another member, not a combination: 1 | 2 yields 3, which is VPFPMHeight.
    /// </summary>
    public enum VPFitPageMode
    {
        VPFPMMagnify = 0x00,
        VPFPMPage = 0x01,
        VPFPMWidth = 0x02,
        VPFPMHeight = 0x03,
        VPFPMDefault = 0x05
    }

}
