/*
 * Holds one beauty tip as bound data: descriptive fields, view counts, its ordered steps and
 * category IDs. TotalLikes, TotalComments, CameraCount and IsLikedByUser raise OnPropertyChanged
 * from BaseModel when set, so a bound view refreshes when they change. The other properties are
 * auto-properties and do not notify.
 */
using JalteTo.Mobile.Core.Models.Base;
using Cyvolin.Models;
using System;
using System.Collections.Generic;

namespace Cyvolin.Models
{
    public class BeautyTip : BaseModel
    {
        public int BeautyTipID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        public string MediaURL { get; set; }
        public DateTimeOffset DateCreated { get; set; }

        public string Author { get; set; }
        public int TotalViews { get; set; }
        public int UniqueViews { get; set; }

        /// <summary>
        /// Backing field of TotalLikes; writing it directly skips the change notification, so bound
        /// views would not update.
        /// </summary>
        private int _likeCount;
        public int TotalLikes
        {
            get { return _likeCount; }
            set
            {
                _likeCount = value;
                OnPropertyChanged();
            }
        }

        private int _commentCount;
        public int TotalComments
        {
            get { return _commentCount; }
            set
            {
                _commentCount = value;
                OnPropertyChanged();
            }
        }

        private int _cameraCount;
        public int CameraCount
        {
            get { return _cameraCount; }
            set
            {
                _cameraCount = value;
                OnPropertyChanged();
            }
        }

        private bool _isLikedByUser;
        public bool IsLikedByUser
        {
            get { return _isLikedByUser; }
            set
            {
                _isLikedByUser = value;
                OnPropertyChanged();
            }
        }

        public Guid? UserLikeGUID { get; set; }

        public List<BeautyTipStep> BeautyTipSteps { get; set; }
        /// <summary>
        /// A list, so one tip can carry several category IDs despite the singular name.
        /// </summary>
        public List<int> CategoryID { get; set; }
    }
}
