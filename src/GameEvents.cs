/*
 * Static race events, each raised by its matching sender; a sender does nothing when nobody
 * listens. Car listens to CarStarted and raises RaceStarted and CarCrashed. LapDone passes its
 * isLast flag to listeners.
 */
using System;

// The game's race events: static events with their senders.
public static class GameEvents
{
    public static event Action NewGameStarted;
    public static event Action CarStarted;
    public static event Action RaceStarted;
    public static event Action CarCrashed;
    public static event Action<bool> LapDone;
    public static event Action LevelWon;
    public static event Action RacingLineActiveStatusChanged;

    public static void SendNewGameStartedEvent() { NewGameStarted?.Invoke(); }
    public static void SendCarStartedEvent() { CarStarted?.Invoke(); }
    public static void SendRaceStartedEvent() { RaceStarted?.Invoke(); }
    public static void SendCarCrashedEvent() { CarCrashed?.Invoke(); }
    public static void SendLapDoneEvent(bool isLast) { LapDone?.Invoke(isLast); }
    public static void SendLevelWonEvent() { LevelWon?.Invoke(); }
    public static void SendRacingLineActiveStatusChangedEvent() { RacingLineActiveStatusChanged?.Invoke(); }
}
