/*
 * Lists, adds, edits and deletes the user comments attached to one transaction, and tracks how the
 * number of approved comments changes while the page is open. InitializeAsync stores the
 * navigation parameter, then builds an empty draft and loads the list; every later step reads the
 * type and transaction IDs from that stored parameter, so it has to arrive first. Sending and
 * deleting both go through the service's insert-or-update call, and the comment it returns decides
 * how the list and the running count change. Going back hands that count to the previous page.
 */
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Extensions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Services;
using Cyvolin.Models;
using Cyvolin.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Cyvolin.ViewModels
{
    public class CommentViewModel : ViewModelBase
    {
        #region Properties

        /// <summary>
        /// Reads the comment list and saves new, edited and deleted comments alike.
        /// </summary>
        public readonly IUserCommentService CommentService;

        /// <summary>
        /// Set only in InitializeAsync when the navigation data is a CommentViewModelParameter; the
        /// draft and the load both read its IDs.
        /// </summary>
        private CommentViewModelParameter Parameter;

        private UserComment _comment;
        /// <summary>
        /// The draft bound to the input; sending saves this object, whether it is new or a clone of
        /// an existing comment.
        /// </summary>
        public UserComment Comment
        {
            get { return _comment; }
            set
            {
                _comment = value;
                OnPropertyChanged("Comment");
            }
        }

        private ObservableCollection<UserComment> _comments;
        /// <summary>
        /// Replaced as a whole on load, then changed in place by send and delete.
        /// </summary>
        public ObservableCollection<UserComment> Comments
        {
            get { return _comments; }
            set
            {
                _comments = value;
                OnPropertyChanged("Comments");
            }
        }

        public ICommand CommandSendCommentTapped
        {
            get { return new Command(() => OnSendCommentTapped()); }
        }

        public ICommand CommandCommentEdit
        {
            get { return new Command<UserComment>((param) => OnCommentEdit(param)); }
        }

        public ICommand CommandCommentDelete
        {
            get { return new Command<UserComment>((param) => OnCommentDelete(param)); }
        }

        /// <summary>
        /// Net change in approved comments since the last successful load. Example: one approved
        /// comment added and one approved comment deleted leave it at 0.
        /// </summary>
        private UserCommentCount UserCommentCount { get; set; }

        #endregion
        public CommentViewModel(INavigationService navigationService,
            IUserCommentService commentService)
            : base(navigationService)
        {
            CommentService = commentService;
            UserCommentCount = new UserCommentCount();
        }

        public override Task InitializeAsync(object navigationData)
        {
            try
            {
                // Any other navigation data leaves Parameter unset, and no draft or list is built.
                CommentViewModelParameter commentParameter = navigationData as CommentViewModelParameter;
                if (commentParameter != null)
                {
                    Parameter = commentParameter;
                    InitializeComment();
                    // Not awaited, so the base initialization runs while the list is still
                    // loading.
                    LoadComments();
                }

                return base.InitializeAsync(navigationData);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public override Task GoBackAsync(object parameter = null)
        {
            // The given parameter is ignored; the previous page always receives UserCommentCount.
            return base.GoBackAsync(UserCommentCount);
        }

        async void LoadComments()
        {
            try
            {
                IsLoading = true;
                // An empty list is in place during the call; if the service returns null or
                // throws, it stays empty.
                Comments = new ObservableCollection<UserComment>();

                var userComments = await CommentService.GetItemsLiveAsync(Parameter.SystemTransactionTypeID, Parameter.TransactionID);
                if (userComments != null)
                {
                    Comments = new ObservableCollection<UserComment>(userComments);
                    // Reset only after a successful load, because the loaded list becomes the new
                    // baseline for counting.
                    UserCommentCount.IncrementalCount = 0;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        async void OnSendCommentTapped()
        {
            // A send or a delete that is running blocks this one.
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;
                IsLoading = true;

                var result = await CommentService.InsertOrUpdateItemLiveAsync(Comment);
                if (result != null)
                {
                    // Matched by GUID, since the service returns its own object rather than the
                    // draft.
                    var existing = Comments.Where(x => x.GUID == result.GUID).FirstOrDefault();
                    if (existing == null)
                    {
                        Comments.AddOrReplace(result);
                        // A new comment counts only if the server returned it approved and not
                        // deleted.
                        if (result.IsApproved && !result.IsDeleted)
                            UserCommentCount.IncrementalCount += 1;
                    }
                    else
                    {
                        Comments.AddOrReplace(result);
                        var previousIsApproved = existing.IsApproved;
                        var updatedIsApproved = result.IsApproved;
                        // For an existing comment the count follows the approval change. Example:
                        // approved before and unapproved now lowers it by 1; no change in approval
                        // leaves it as it is.
                        if (previousIsApproved && !updatedIsApproved)
                            UserCommentCount.IncrementalCount -= 1;
                        else if (!previousIsApproved && updatedIsApproved)
                            UserCommentCount.IncrementalCount += 1;
                    }

                    // A fresh draft after each successful save, so the next send starts a new
                    // comment.
                    InitializeComment();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
                IsLoading = false;
            }
        }

        void InitializeComment()
        {
            try
            {
                // Each new draft is bound to the page's transaction.
                Comment = new UserComment
                {
                    SystemTransactionTypeID = Parameter.SystemTransactionTypeID,
                    TransactionID = Parameter.TransactionID
                };
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        void OnCommentEdit(UserComment param)
        {
            try
            {
                // The draft holds a Clone of the tapped comment, not the list item itself.
                Comment = param.Clone();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        async void OnCommentDelete(UserComment param)
        {
            // Shares IsBusy with sending, so a send and a delete can't run together.
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;

                // Nothing is changed unless the user confirms.
                bool confirmed = await MessageDialog.ConfirmAsync(Translator.Translate("MSG_ConfirmDeleteComment"), "", Translator.Translate("Yes"), Translator.Translate("Cancel"));
                if (confirmed)
                {
                    // Deletion is saved as an update with IsDeleted set on a clone; the list item
                    // itself is not flagged.
                    var toBeDeleted = param.Clone();
                    toBeDeleted.IsDeleted = true;
                    try
                    {
                        IsLoading = true;

                        var result = await CommentService.InsertOrUpdateItemLiveAsync(toBeDeleted);
                        if (result != null)
                        {
                            // The item leaves the list only when the server confirms the deletion,
                            // and the count drops only if that comment was approved.
                            if (result.IsDeleted)
                            {
                                Comments.Remove(param);
                                if (result.IsApproved)
                                    UserCommentCount.IncrementalCount -= 1;

                                // The draft is reset in case it was holding the deleted comment.
                                InitializeComment();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Passed on to the outer handler, after the inner finally has cleared
                        // IsLoading.
                        throw ex;
                    }
                    finally
                    {
                        IsLoading = false;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }

    /// <summary>
    /// Navigation data for the comment page, naming the transaction whose comments are shown.
    /// </summary>
    public class CommentViewModelParameter
    {
        public int SystemTransactionTypeID { get; set; }
        public int TransactionID { get; set; }
        public bool FocusOnLaunch { get; set; }
    }
}
