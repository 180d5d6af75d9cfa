/*
 * Suggests a drawing block. Every item shares one resource icon, while the tooltip thumbnail is
 * read from the block's record in the active drawing. Choosing the item inserts the block by name.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.AutoCAD.Windows.ToolPalette;
using Autodesk.Windows.ToolBars;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
  internal class BlockContentHintItem : BOLHintItem
  {
    #region Public constructors

    public BlockContentHintItem(INamedValue contentData)
      : base(contentData)
    {
    }

    #endregion

    #region Overridden members

    protected override string ToolTipFooter
    {
      get { return ResxResource.GetString("Cml_ContentSearch_ToolTipFooter_Block"); }
    }

    protected override string NamePrefix
    {
      get { return ResxResource.GetString("Cml_ContentSearch_NamePrefix_Block"); }
    }

    protected override ImageSource CreateItemIcon()
    {
      // Every block gets the same resource; only the tooltip shows the individual block.
      return Module.Resources["Image_Block_Content_Search"] as ImageSource;
    }

    protected override ImageSource GetObjectThumbnail()
    {
      Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
      // With no active drawing or database, the tooltip has no thumbnail.
      if (doc == null)
        return null;

      Database db = doc.Database;
      if (db == null)
        return null;

      Autodesk.AutoCAD.DatabaseServices.TransactionManager transactionManager = db.TransactionManager;

      using (Transaction transaction = transactionManager.StartTransaction())
      {        
        ImageSource blockTRThumbnail = null;
        // The entry's Value carries the ObjectId of the block's table record.
        ObjectId blockId = (this.ContentData.Value as IDataItem).ObjectId;
        if (transaction != null)
        {
          using (BlockTableRecord btr = transactionManager.GetObject(blockId, OpenMode.ForRead, false) as BlockTableRecord)
          {
            blockTRThumbnail = CMLContentSearchPreviews.GetBlockTRThumbnail(btr);
          }
        }
        // Only reads happen, so the transaction is aborted rather than committed; the thumbnail
        // was taken before the record was disposed.
        transaction.Abort();

        return blockTRThumbnail;
      }
    }

    public override string GetCommandExecutableString()
    {
      return String.Format("\u0003\u0003_-INSERT {0}", this.ContentData.Name);
    }

    #endregion
  }
}
