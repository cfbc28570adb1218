/*
 * Describes a recipe with its steps, media and products. The like, comment and camera counts and
 * the liked flag raise change notifications, so views bound to them refresh when these values are
 * set after loading. The other fields are plain data. RecipeStep groups a step's text with its
 * media and product lists.
 */
using JalteTo.Mobile.Core.Models.Base;
using System;
using System.Collections.Generic;

namespace Cyvolin.Models
{
    public class Recipe : BaseModel
    {
        public int RecipeID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string MediaURL { get; set; }
        public DateTimeOffset DateCreated { get; set; }
        public string Author { get; set; }
        public int TotalViews { get; set; }
        public int UniqueViews { get; set; }

        /// <summary>
        /// Backing fields for the four notifying properties below. TotalLikes and TotalComments
        /// read _likeCount and _commentCount.
        /// </summary>
        private bool _isLikedByUser;
        private int _likeCount;
        private int _commentCount;
        private int _cameraCount;

        public int TotalLikes
        {
            get { return _likeCount; }
            set
            {
                _likeCount = value;
                OnPropertyChanged(nameof(TotalLikes));
            }
        }
        public int TotalComments
        {
            get { return _commentCount; }
            set
            {
                _commentCount = value;
                OnPropertyChanged(nameof(TotalComments));
            }
        }


        public int CameraCount
        {
            get { return _cameraCount; }
            set
            {
                _cameraCount = value;
                OnPropertyChanged(nameof(CameraCount));
            }
        }
       
        public bool IsLikedByUser
        {
            get { return _isLikedByUser; }
            set
            {
                _isLikedByUser = value;
                OnPropertyChanged(nameof(IsLikedByUser));
            }
        }
        public Guid? UserLikeGUID { get; set; }
        public List<RecipeStep> RecipeSteps { get; set; }

        /// <summary>
        /// Despite the singular name, it holds a list of IDs.
        /// </summary>
        public List<int> CategoryID { get; set; }
        public Recipe()
        {
        }
    }

    public class RecipeStep
    {
        public string Name { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// StepNo carries the step number; nothing here sorts the steps by it.
        /// </summary>
        public int StepNo { get; set; }
        public List<RecipeMedia> RecipeMedias { get; set; }
        public List<RecipeProduct> RecipeProducts { get; set; }

    }
}
