/*
 * One numbered step of a beauty tip, with its text and the media and products shown for it.
 */
using System.Collections.Generic;

namespace Cyvolin.Models
{
    public class BeautyTipStep
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public int StepNo { get; set; }

        public List<BeautyTipMedia> BeautyTipMedias { get; set; }
        public List<BeautyTipProduct> BeautyTipProducts { get; set; }
    }
}
