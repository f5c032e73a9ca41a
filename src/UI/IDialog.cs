/*
 * Contract for dialogs built on a FairyGUI root component, then torn down.
 */
using FairyGUI;
using Nuts.ELNEVAN;


namespace ELNEVAN.TripleMatchingLegend.UI
{
    public interface IDialog
    {
        void OnCreate(GComponent root);
        void OnDestroy();
    }
}
