/*
 * Forwards command events from open documents to registered listeners. DocumentReactor subscribes
 * to the document manager's DocumentBecameCurrent and DocumentToBeDestroyed when it is constructed
 * and passes them on to the virtual AddEvents and RemoveEvents. CommandEventReactor, reached
 * through its lazily created Instance, overrides those to attach its start, end, cancel and fail
 * handlers to a document once, and each handler calls the matching method on every registered
 * ICommandEventTarget. The active document is hooked when the first target is added, and all
 * hooked documents are released when the last target is removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using System.Collections.ObjectModel;


namespace Autodesk.AutoCAD.Internal.Windows
{
    internal abstract class DocumentReactor
    {
        /// <summary>
        /// Guards against subscribing the document manager events twice.
        /// </summary>
        private bool mbDocumentEventsPlanted;

        protected DocumentReactor()
        {
            AddDocumentEvents();
        }

        /// <summary>
        /// Hooks each document as it becomes current; the override skips documents already hooked,
        /// so switching back and forth does not subscribe twice.
        /// </summary>
        private void DocumentManager_DocumentBecameCurrent(object sender, DocumentCollectionEventArgs e)
        {
            AddEvents(e.Document);
        }

        private void DocumentManager_DocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
            // Unhooks the closing document and drops it from the tracked list, so the reactor
            // keeps no reference to it.
            RemoveEvents(e.Document, true);
        }

        protected bool IsActiveDocumentObject(DBObject dbObj)
        {
            Document pDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // False when no document is active; otherwise true only if the object lives in the
            // active document's database.
            return (pDoc != null && pDoc.TryGetDatabase() == dbObj.Database);
        }

        private void AddDocumentEvents()
        {
            if (mbDocumentEventsPlanted)
                return;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentBecameCurrent += DocumentManager_DocumentBecameCurrent;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentToBeDestroyed += DocumentManager_DocumentToBeDestroyed;
            mbDocumentEventsPlanted = true;
        }

        private void RemoveDocumentEvents()
        {
            if (!mbDocumentEventsPlanted)
                return;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentBecameCurrent -= DocumentManager_DocumentBecameCurrent;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentToBeDestroyed -= DocumentManager_DocumentToBeDestroyed;
            mbDocumentEventsPlanted = false;
        }

        protected virtual void AddEvents(Document doc)
        {
        }

        protected virtual void RemoveEvents(Document doc, bool bRemoveDoc)
        {
        }

    }

    // Reactor that responds to command events
    internal class CommandEventReactor : DocumentReactor
    {
        /// <summary>
        /// Created on the first read of Instance; the base constructor subscribes to the document
        /// manager events at that point.
        /// </summary>
        static CommandEventReactor mReactor;

        public static CommandEventReactor Instance
        {
            get
            {
                if (mReactor == null)
                {
                    mReactor = new CommandEventReactor();
                }
                return mReactor;
            }
        }
        /// <summary>
        /// Targets are notified in the order they were added, and Add keeps each target at most
        /// once.
        /// </summary>
        Collection<ICommandEventTarget> mReactorTargets = new Collection<ICommandEventTarget>();
        /// <summary>
        /// Documents whose command events are currently hooked; membership is what stops AddEvents
        /// from subscribing a document twice.
        /// </summary>
        Collection<Document> mDocuments = new Collection<Document>();

        private CommandEventReactor()
        {
        }

        public void Add(ICommandEventTarget target)
        {
            if (mReactorTargets.IndexOf(target) >= 0)
            {
                return;
            }

            mReactorTargets.Add(target);

            // Only the first target hooks the active document, because DocumentBecameCurrent fires
            // only on later switches; later targets share the handlers already attached.
            if (mReactorTargets.Count == 1)
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

                if (doc != null)
                {
                    AddEvents(doc);
                }
            }
        }

        public void Remove(ICommandEventTarget target)
        {
            mReactorTargets.Remove(target);

            // When the last target leaves, or when Remove is called on an empty list, every hooked
            // document is unhooked; removing an unknown target otherwise changes nothing.
            if (mReactorTargets.Count < 1)
            {
                RemoveEvents();
            }
        }
        private void Document_CommandWillStart(object sender, CommandEventArgs e)
        {
            // Each command handler passes the active document, not the sender, to every target
            // together with the global command name.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            foreach (ICommandEventTarget target in mReactorTargets)
            {
                target.CommandWillStart(doc, e.GlobalCommandName);
            }

        }

        private void Document_CommandEnded(object sender, CommandEventArgs e)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            foreach (ICommandEventTarget target in mReactorTargets)
            {
                target.CommandEnded(doc, e.GlobalCommandName);
            }


        }

        private void Document_CommandCancelled(object sender, CommandEventArgs e)
        {

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            foreach (ICommandEventTarget target in mReactorTargets)
            {
                target.CommandCancelled(doc, e.GlobalCommandName);
            }


        }

        private void Document_CommandFailed(object sender, CommandEventArgs e)
        {

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            foreach (ICommandEventTarget target in mReactorTargets)
            {
                target.CommandFailed(doc, e.GlobalCommandName);
            }


        }

        protected override void AddEvents(Document doc)
        {
            if (mDocuments.IndexOf(doc) < 0)
            {
                doc.CommandWillStart += Document_CommandWillStart;
                doc.CommandEnded += Document_CommandEnded;
                doc.CommandCancelled += Document_CommandCancelled;
                doc.CommandFailed += Document_CommandFailed;
                mDocuments.Add(doc);
            }
        }

        protected override void RemoveEvents(Document doc, bool bRemoveDoc)
        {
            // Documents not in the list are ignored, so unhooking twice has no effect.
            if (mDocuments.IndexOf(doc) >= 0)
            {
                doc.CommandWillStart -= Document_CommandWillStart;
                doc.CommandEnded -= Document_CommandEnded;
                doc.CommandCancelled -= Document_CommandCancelled;
                doc.CommandFailed -= Document_CommandFailed;
                // The bulk overload passes false because it is iterating mDocuments and clears the
                // list itself afterwards.
                if (bRemoveDoc)
                {
                    mDocuments.Remove(doc);
                }
            }
        }

        private void RemoveEvents()
        {
            foreach (Document doc in mDocuments)
            {
                RemoveEvents(doc, false);
            }
            // After clearing, the next first target added re-hooks the active document in Add.
            mDocuments.Clear();
        }

    }
}
