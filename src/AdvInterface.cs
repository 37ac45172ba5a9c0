/*
 * Declares members to show a change list, update from a PrimeProbe2Logger, check limits and clear
 * info, limits and resets.
 */
namespace Valmebex.Logger.PrimeProbe2.UI
{
    using System.Collections.Generic;

    public interface AdvInterface
    {
        bool ShowInfo(List<ChangeInfo> changeList);
        void Update(PrimeProbe2Logger a_PP2Logger);
        void ClearInfo();
        bool CheckLimits();
        void ClearLimits();
        void ClearResets();
    }
}
