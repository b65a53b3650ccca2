/*
 * Declares the shared contracts that other code implements or passes around: an event dispatcher
 * interface, the handler and callback delegate types it and other code use, a listener interface
 * for Photon server traffic with its connection states, and small enums for dialog results, spawn
 * rotation modes and lobby characters. Nothing here holds state or runs logic.
 */
using System;
using Skyrim.Common;

namespace Skyrim
{
    /// <summary>
    /// Listeners are keyed by a string name or an integer id, and each key form has its own add,
    /// remove and dispatch overloads for both handler kinds.
    /// </summary>
    public interface IDispatcher
    {

        void addEventListener(String eventName, EventHandlerFunction handler);
        void addEventListener(int eventID, EventHandlerFunction handler);

        void addEventListener(String eventName, DataEventHandlerFunction handler);
        void addEventListener(int eventID, DataEventHandlerFunction handler);

        void removeEventListener(String eventName, EventHandlerFunction handler);
        void removeEventListener(int eventID, EventHandlerFunction handler);

        void removeEventListener(String eventName, DataEventHandlerFunction handler);
        void removeEventListener(int eventID, DataEventHandlerFunction handler);

        void dispatchEvent(int eventID);
        void dispatchEvent(int eventID, Object data);
        void dispatchEvent(String eventName);
        void dispatchEvent(String eventName, Object data);

        void dispatch(int eventID);
        void dispatch(int eventID, Object data);
        void dispatch(String eventName);
        void dispatch(String eventName, Object data);

        void clearEvents();

    }
}



namespace Skyrim
{
    /// <summary>
    /// Handler form that receives the event object, used by the Object-data dispatch overloads.
    /// </summary>
    public delegate void DataEventHandlerFunction(CEvent e);
    public delegate void EventHandlerFunction();
}


public delegate void OnEndCallback();

namespace Photon
{
    public interface IPhotonListener
    {
        /// <summary>
        /// Called with server-pushed events, separately from replies to client operations.
        /// </summary>
        void OnServerEvent(SelroVan.Events.AbstractEvent e);
        void OnServerResponse(SelroVan.Operations.AbstractResponse response);
        void OnPhotonStateChanged(PhotonClientState state);
    }

    public enum PhotonClientState
    {
        None,
        Connecting,
        Connected,
        EncryptionEstablished,
        Authorized,
        ConnectionFailed,
        ConnectionError,
        Disconnected
    }
}

namespace Packs.Infa.Scripts
{
    public enum MNDialogResult
    {
        YES,
        NO,
        RATED,
        REMIND,
        DECLINED,
        CLOSED,
    }
}

interface IFXSetTargetDirection
{
    void SetTargetDirection(UnityEngine.Vector3 tagetDirection);
}


public delegate void FuncBack();
/// <summary>
/// Matches the common easing signature of elapsed time, start value, total change and duration,
/// returning the eased value.
/// </summary>
public delegate double EaseDelegate(double t, double b, double c, double d);
public enum Rotation { NONE, MatchTarget, Random_X, Random_Y, Random_Z, Random_XY, Random_XZ, Random_YZ, Random_XYZ}


namespace Assets._Scripts.Camera
{
    public enum LobbyCharacter
    {
        MainHero,
        WolfPriest,
        IronPriest,
        OptionalNpc
    }
}
