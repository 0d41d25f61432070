/*
 * SignalR hub that sends every level detail, with its orders, to all connected clients through a
 * client-side Refresh call. The refresh runs from a hub invocation or from server code through the
 * global hub context. Both paths block on .Result until loading finishes.
 */
using LorsaLio.Module;
using Microsoft.AspNet.SignalR;
using System.Linq;

namespace PrisaLor.Hubs;

public class LevelDetail : Hub
{
    public LevelDetail()
    {
    }

    public void RefreshLevelDetails()
    {
        var allDetails = LevelsDetailModule.GetAllDetailsWithOrders().Result;
        Clients.All.Refresh(allDetails.ToArray());
    }

    public static void RefreshLevelDetailsExternal()
    {
        var allDetails = LevelsDetailModule.GetAllDetailsWithOrders().Result;
        var context = GlobalHost.ConnectionManager.GetHubContext<LevelDetail>();
        context.Clients.All.Refresh(allDetails.ToArray());
    }
}
