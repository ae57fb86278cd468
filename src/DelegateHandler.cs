// Simple singleton class used to pass events from one component to another

using System.Collections;
using System.Runtime.CompilerServices;

namespace FindIt
{
    /// <summary>
    /// Acts as one shared hub through which components publish and receive notifications without
    /// holding references to each other. Each notification follows the same pattern: a private
    /// delegate field, an event whose explicit add and remove accessors combine or detach handlers
    /// under a lock, and a public Notify method that calls every attached handler synchronously on
    /// the caller's thread. All callers reach the hub through Instance, and the private constructor
    /// keeps it to one object, so a subscriber only hears a notification if it attached before the
    /// matching Notify call; nothing is queued for late subscribers. Two of the Notify methods hand
    /// a cancel flag back to the caller through an out parameter.
    /// </summary>
    public class DelegateHandler
    {
        // Our singleton instance
        static DelegateHandler _instance = new DelegateHandler();

        /// <summary>
        /// Returns the same object on every call. The static field initializer creates it before
        /// the class is first used, so the getter needs no null check or lock of its own.
        /// </summary>
        public static DelegateHandler Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Being private, the constructor prevents a second hub from being created; handlers
        /// attached to any other instance would never see notifications raised through Instance.
        /// </summary>
        private DelegateHandler()
        {
        }

        /// <summary>
        /// Holds the combined list of attached handlers and stays null while none are attached.
        /// Every notification below has a field with this same role.
        /// </summary>
        private SearchFilterChangeDelegate m_SearchFilterChangeDelegate;
        /// <summary>
        /// Because the accessors are written out, outside code can only attach and detach handlers
        /// with += and -=. Only this class can invoke the stored delegate, which it does through
        /// the matching Notify method.
        /// </summary>
        public event SearchFilterChangeDelegate SearchFilterChange
        {
            // On an instance member, Synchronized locks the DelegateHandler object itself. Two
            // threads attaching or detaching at the same moment are therefore serialized, and
            // neither loses the other's change from the read-combine-write that += performs.
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                // Combining builds a new delegate that holds the old handlers followed by this
                // one. Attaching the same handler twice makes it run twice on each notification.
                this.m_SearchFilterChangeDelegate += value;
            }
            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                // Detaching removes only the last matching occurrence of the handler. A handler
                // that was never attached leaves the list unchanged, and removing the final
                // handler sets the field back to null.
                this.m_SearchFilterChangeDelegate -= value;
            }
        }
        /// <summary>
        /// Invokes each attached handler in the order it was attached, passing sender and e along
        /// unchanged. It returns only after every handler has finished, so a slow handler holds up
        /// whoever raised the notification.
        /// </summary>
        public void SearchFilterChangeNotify( System.Object sender, SearchFilterArgs e )
        {
            // Invoking a null delegate throws, so this check is what turns a notification with no
            // subscribers into a silent no-op.
            if( this.m_SearchFilterChangeDelegate != null )
            {
                // If one handler throws, the exception reaches the caller of this method, and the
                // handlers attached after it are skipped for this notification.
                this.m_SearchFilterChangeDelegate( sender, e );
            }
        }

        private StartSearchDelegate m_StartSearchDelegate;
        public event StartSearchDelegate StartSearch
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                this.m_StartSearchDelegate += value;
            }
            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                this.m_StartSearchDelegate -= value;
            }
        }
        /// <summary>
        /// Carries only the sender. Every handler gets the same sender object and runs before this
        /// method returns.
        /// </summary>
        public void StartSearchNotify( System.Object sender )
        {
            if( this.m_StartSearchDelegate != null )
            {
                this.m_StartSearchDelegate( sender );
            }
        }

        private SearchAddItemDelegate m_SearchAddItemDelegate;
        public event SearchAddItemDelegate SearchAddItem
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                this.m_SearchAddItemDelegate += value;
            }
            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                this.m_SearchAddItemDelegate -= value;
            }
        }
        /// <summary>
        /// Passes the item reference unchanged to each handler, so all subscribers see the same
        /// SearchItem object, including any changes an earlier handler made to it.
        /// </summary>
        public void SearchAddItemNotify( System.Object sender, SearchItem item )
        {
            if( this.m_SearchAddItemDelegate != null )
            {
                this.m_SearchAddItemDelegate( sender, item );
            }
        }

        private EndSearchDelegate m_EndSearchDelegate;
        public event EndSearchDelegate EndSearch
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                this.m_EndSearchDelegate += value;
            }
            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                this.m_EndSearchDelegate -= value;
            }
        }
        /// <summary>
        /// Follows the same null-check-then-invoke pattern, so ending with no subscribers does
        /// nothing.
        /// </summary>
        public void EndSearchNotify( System.Object sender )
        {
            if( this.m_EndSearchDelegate != null )
            {
                this.m_EndSearchDelegate( sender );
            }
        }

        private ViewerChangeItemDelegate m_ViewerChangeItemDelegate;
        public event ViewerChangeItemDelegate ViewerChangeItem
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                this.m_ViewerChangeItemDelegate += value;
            }
            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                this.m_ViewerChangeItemDelegate -= value;
            }
        }
        /// <summary>
        /// Forwards the same item reference to every handler, in the order the handlers were
        /// attached.
        /// </summary>
        public void ViewerChangeItemNotify( System.Object sender, SearchItem item )
        {
            if( this.m_ViewerChangeItemDelegate != null )
            {
                this.m_ViewerChangeItemDelegate( sender, item );
            }
        }

        private SetActiveControlDelegate m_SetActiveControlDelegate;
        public event SetActiveControlDelegate SetActiveControl
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                this.m_SetActiveControlDelegate += value;
            }
            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                this.m_SetActiveControlDelegate -= value;
            }
        }
        /// <summary>
        /// Handlers run on whatever thread calls this method, so a handler that needs a particular
        /// thread must arrange that itself.
        /// </summary>
        public void SetActiveControlNotify( System.Object sender )
        {
            if( this.m_SetActiveControlDelegate != null )
            {
                this.m_SetActiveControlDelegate( sender );
            }
        }

        private ResultsViewDelegate m_ResultsViewDelegate;
        public event ResultsViewDelegate ResultsView
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                this.m_ResultsViewDelegate += value;
            }
            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                this.m_ResultsViewDelegate -= value;
            }
        }
        public void ResultsViewNotify( System.Object sender )
        {
            if( this.m_ResultsViewDelegate != null )
            {
                this.m_ResultsViewDelegate( sender );
            }
        }

        private ResultsFindDelegate m_ResultsFindDelegate;
        public event ResultsFindDelegate ResultsFind
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                this.m_ResultsFindDelegate += value;
            }
            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                this.m_ResultsFindDelegate -= value;
            }
        }
        public void ResultsFindNotify( System.Object sender )
        {
            if( this.m_ResultsFindDelegate != null )
            {
                this.m_ResultsFindDelegate( sender );
            }
        }

        private ResultsEmailDelegate m_ResultsEmailDelegate;
        public event ResultsEmailDelegate ResultsEmail
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                this.m_ResultsEmailDelegate += value;
            }
            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                this.m_ResultsEmailDelegate -= value;
            }
        }
        public void ResultsEmailNotify( System.Object sender )
        {
            if( this.m_ResultsEmailDelegate != null )
            {
                this.m_ResultsEmailDelegate( sender );
            }
        }

        private SendEmailDelegate m_SendEmailDelegate;
        public event SendEmailDelegate SendEmail
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                this.m_SendEmailDelegate += value;
            }
            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                this.m_SendEmailDelegate -= value;
            }
        }
        /// <summary>
        /// Raising this with nothing attached has no effect and leaves nothing pending for a
        /// subscriber that attaches later.
        /// </summary>
        public void SendEmailNotify( System.Object sender )
        {
            if( this.m_SendEmailDelegate != null )
            {
                this.m_SendEmailDelegate( sender );
            }
        }

        private MediaModeChangeDelegate m_MediaModeChangeDelegate;
        public event MediaModeChangeDelegate MediaModeChange
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                this.m_MediaModeChangeDelegate += value;
            }
            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                this.m_MediaModeChangeDelegate -= value;
            }
        }
        public void MediaModeChangeNotify( System.Object sender )
        {
            if( this.m_MediaModeChangeDelegate != null )
            {
                this.m_MediaModeChangeDelegate( sender );
            }
        }

        private CloseProgramDelegate m_CloseProgramDelegate;
        public event CloseProgramDelegate CloseProgram
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                this.m_CloseProgramDelegate += value;
            }
            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                this.m_CloseProgramDelegate -= value;
            }
        }
        /// <summary>
        /// As with the other Notify methods, this returns only after every attached handler has
        /// completed.
        /// </summary>
        public void CloseProgramNotify( System.Object sender )
        {
            if( this.m_CloseProgramDelegate != null )
            {
                this.m_CloseProgramDelegate( sender );
            }
        }

        private SelectionChangedDelegate m_SelectionChangedDelegate;
        public event SelectionChangedDelegate SelectionChanged
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                this.m_SelectionChangedDelegate += value;
            }
            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                this.m_SelectionChangedDelegate -= value;
            }
        }
        /// <summary>
        /// The enable flag is passed to each handler exactly as given. Handlers cannot change it
        /// for one another, because bool is passed by value.
        /// </summary>
        public void SelectionChangedNotify( System.Object sender, bool enable )
        {
            if( this.m_SelectionChangedDelegate != null )
            {
                this.m_SelectionChangedDelegate( sender, enable );
            }
        }

        private SearchTaskDelegate m_SearchTaskDelegate;
        public event SearchTaskDelegate SearchTask
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                this.m_SearchTaskDelegate += value;
            }
            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                this.m_SearchTaskDelegate -= value;
            }
        }
        /// <summary>
        /// The task string reaches each handler as given, including null if the caller passes null.
        /// </summary>
        public void SearchTaskNotify( System.Object sender, string task )
        {
            if( this.m_SearchTaskDelegate != null )
            {
                this.m_SearchTaskDelegate( sender, task );
            }
        }

        private AutoResizeChangedDelegate m_AutoResizeChangedDelegate;
        public event AutoResizeChangedDelegate AutoResizeChanged
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                this.m_AutoResizeChangedDelegate += value;
            }
            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                this.m_AutoResizeChangedDelegate -= value;
            }
        }
        public void AutoResizeChangedNotify( System.Object sender )
        {
            if( this.m_AutoResizeChangedDelegate != null )
            {
                this.m_AutoResizeChangedDelegate( sender );
            }
        }

        private CopyToClipboardDelegate m_CopyToClipboardDelegate;
        public event CopyToClipboardDelegate CopyToClipboard
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                this.m_CopyToClipboardDelegate += value;
            }
            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                this.m_CopyToClipboardDelegate -= value;
            }
        }
        public void CopyToClipboardNotify( System.Object sender )
        {
            if( this.m_CopyToClipboardDelegate != null )
            {
                this.m_CopyToClipboardDelegate( sender );
            }
        }

        private ProgressDlgHideDelegate m_ProgressDlgHideDelegate;
        public event ProgressDlgHideDelegate ProgressDlgHide
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                this.m_ProgressDlgHideDelegate += value;
            }
            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                this.m_ProgressDlgHideDelegate -= value;
            }
        }
        public void ProgressDlgHideNotify( System.Object sender )
        {
            if( this.m_ProgressDlgHideDelegate != null )
            {
                this.m_ProgressDlgHideDelegate( sender );
            }
        }

        private ProgressDlgUpdateDelegate m_ProgressDlgUpdateDelegate;
        public event ProgressDlgUpdateDelegate ProgressDlgUpdate
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                this.m_ProgressDlgUpdateDelegate += value;
            }
            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                this.m_ProgressDlgUpdateDelegate -= value;
            }
        }
        /// <summary>
        /// Unlike the other Notify methods, this one hands a result back: the value of cancel after
        /// all handlers have run.
        /// </summary>
        public void ProgressDlgUpdateNotify( System.Object sender, string task, int percentComplete, out bool cancel )
        {
            // An out parameter must be assigned on every path, and this assignment is also the
            // answer when nothing is subscribed, so with no handlers the caller is told not to
            // cancel.
            cancel = false;
            if( this.m_ProgressDlgUpdateDelegate != null )
            {
                // Each handler in the list writes the same out variable in turn, so only the last
                // handler's value survives. For example, if handler A sets cancel to true and
                // handler B, attached after A, sets it to false, the caller sees false.
                this.m_ProgressDlgUpdateDelegate( sender, task, percentComplete, out cancel );
            }
        }

        private ProgressDlgIncrTaskDelegate m_ProgressDlgIncrTaskDelegate;
        public event ProgressDlgIncrTaskDelegate ProgressDlgIncrTask
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                this.m_ProgressDlgIncrTaskDelegate += value;
            }
            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                this.m_ProgressDlgIncrTaskDelegate -= value;
            }
        }
        /// <summary>
        /// Carries only the sender, so any count or state a handler keeps between calls belongs to
        /// the handler.
        /// </summary>
        public void ProgressDlgIncrTaskNotify( System.Object sender )
        {
            if( this.m_ProgressDlgIncrTaskDelegate != null )
            {
                this.m_ProgressDlgIncrTaskDelegate( sender );
            }
        }

        private ProgressDlgGetCancelDelegate m_ProgressDlgGetCancelDelegate;
        public event ProgressDlgGetCancelDelegate ProgressDlgGetCancel
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                this.m_ProgressDlgGetCancelDelegate += value;
            }
            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                this.m_ProgressDlgGetCancelDelegate -= value;
            }
        }
        /// <summary>
        /// Queries subscribers for a cancel decision without sending task or progress data.
        /// </summary>
        public void ProgressDlgGetCancelNotify( System.Object sender, out bool cancel )
        {
            // Defaults to false, so a caller polling with no handler attached never sees a cancel
            // request.
            cancel = false;
            if( this.m_ProgressDlgGetCancelDelegate != null )
            {
                // With several handlers the last one decides. For example, handlers returning
                // true, true and then false leave cancel false.
                this.m_ProgressDlgGetCancelDelegate( sender, out cancel );
            }
        }

        private ViewThumbnailDoneDelegate m_ViewThumbnailDoneDelegate;
        public event ViewThumbnailDoneDelegate ViewThumbnailDone
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                this.m_ViewThumbnailDoneDelegate += value;
            }
            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                this.m_ViewThumbnailDoneDelegate -= value;
            }
        }
        public void ViewThumbnailDoneNotify( System.Object sender )
        {
            if( this.m_ViewThumbnailDoneDelegate != null )
            {
                this.m_ViewThumbnailDoneDelegate( sender );
            }
        }

        private UpdateThumbnailDelegate m_UpdateThumbnailDelegate;
        public event UpdateThumbnailDelegate UpdateThumbnail
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                this.m_UpdateThumbnailDelegate += value;
            }
            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                this.m_UpdateThumbnailDelegate -= value;
            }
        }
        /// <summary>
        /// Same pattern: if no handler is attached when this is raised, the notification is
        /// dropped.
        /// </summary>
        public void UpdateThumbnailNotify( System.Object sender )
        {
            if( this.m_UpdateThumbnailDelegate != null )
            {
                this.m_UpdateThumbnailDelegate( sender );
            }
        }

        private ViewerToResultsSelectionDelegate m_ViewerToResultsSelectionDelegate;
        public event ViewerToResultsSelectionDelegate ViewerToResultsSelection
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                this.m_ViewerToResultsSelectionDelegate += value;
            }
            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                this.m_ViewerToResultsSelectionDelegate -= value;
            }
        }
        /// <summary>
        /// The ArrayList is passed by reference, so every handler and the caller share one list
        /// object. Items an earlier handler adds or removes are visible to later handlers and to
        /// the caller after this returns.
        /// </summary>
        public void ViewerToResultsSelectionNotify( System.Object sender, ArrayList arrSelItems )
        {
            if( this.m_ViewerToResultsSelectionDelegate != null )
            {
                this.m_ViewerToResultsSelectionDelegate( sender, arrSelItems );
            }
        }

        private ResultsToViewerSelectionDelegate m_ResultsToViewerSelectionDelegate;
        public event ResultsToViewerSelectionDelegate ResultsToViewerSelection
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                this.m_ResultsToViewerSelectionDelegate += value;
            }
            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                this.m_ResultsToViewerSelectionDelegate -= value;
            }
        }
        /// <summary>
        /// Mirrors the method above with its own separate handler list, so a component that
        /// subscribes to one of these two notifications does not receive the other.
        /// </summary>
        public void ResultsToViewerSelectionNotify( System.Object sender, ArrayList arrSelItems )
        {
            if( this.m_ResultsToViewerSelectionDelegate != null )
            {
                this.m_ResultsToViewerSelectionDelegate( sender, arrSelItems );
            }
        }
    }
}
