// Stand-in for the Infragistics WinForms controls (UltraWinScrollBar part): the scroll bar look the
// grid layout keeps. The grid's scroll bars are the plain WinForms ones.
namespace Infragistics.Win.UltraWinScrollBar
{
    public enum ScrollBarArrowStyle
    {
        Default,
        BothAtLeftTop,
        BothAtRightBottom,
        OneAtEachEnd,
        None,
        System
    }

    public class ScrollBarLook
    {
        public ScrollBarArrowStyle ScrollBarArrowStyle { get; set; }
    }
}
