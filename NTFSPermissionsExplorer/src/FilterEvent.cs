/*
 * Declares one callback that receives a filter list as an ArrayList.
 */
using System.Collections;

namespace Microsoft.ManagementConsole
{
    public interface FilterEvent
    {
        void FilterEvent(ArrayList filter);
    }
}
