// Stand-in for the native Media Foundation playback session (MFVideoURLSession over
// IMFMediaSession with a Direct3D 9 presenter) that VideoURLPlayer drives, and its VideoURLStatus
// enum. It opens media a test has registered under its URL (duration and frame size) and keeps
// the state callers read: playing, paused, stopped, position, rate, duration. It draws nothing;
// it hands the player its back buffer surface and drawing area, and reports each status change
// through the callbacks it was given.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>Numbered as gardaLia.Players.PlayerStatus, which it is cast to.</summary>
public enum VideoURLStatus
{
    Closed, Pause, Loaded, Started, Stopped, Complete, Error, BufferingStarted, BufferingEnded
}

public unsafe struct MFVideoURLSession
{
    /// <summary>The media the stand-in can open: URL -> (duration in 100 ns units, width, height).</summary>
    public static readonly Dictionary<string, (long Duration, int Width, int Height)> Media = new Dictionary<string, (long, int, int)>();
    private static readonly Dictionary<int, Session> s_sessions = new Dictionary<int, Session>();
    private static int s_next;
    internal int _h;

    private sealed class Session
    {
        public delegate* unmanaged<int, void> Status;
        public delegate* unmanaged<IDirect3DSurface9*, void> BackBuffer;
        public delegate* unmanaged<int, int, int, int, void> Area;
        public VideoURLStatus State;
        public long Duration, Position, StartedAt;
        public float Rate = 1;
        public IDirect3DSurface9* Surface;
        public readonly Stopwatch Clock = Stopwatch.StartNew();

        public long Now()
        {
            if (State != VideoURLStatus.Started) return Position;
            long pos = Position + (long)((Clock.Elapsed.Ticks - StartedAt) * Rate);
            if (pos >= Duration) { Position = Duration; Set(VideoURLStatus.Complete); return Duration; }
            return Math.Max(0, pos);
        }
        public void Set(VideoURLStatus state)
        {
            if (State == VideoURLStatus.Started && state != VideoURLStatus.Started) Position = Math.Min(Duration, Math.Max(0, Position + (long)((Clock.Elapsed.Ticks - StartedAt) * Rate)));
            if (state == VideoURLStatus.Started) StartedAt = Clock.Elapsed.Ticks;
            State = state;
            if (Status != null) Status((int)state);
        }
    }

    public static MFVideoURLSession* Create(string url, IntPtr statusCallback, IntPtr backBufferCallback, IntPtr drawingAreaCallback)
    {
        var s = new Session
        {
            Status = (delegate* unmanaged<int, void>)statusCallback,
            BackBuffer = (delegate* unmanaged<IDirect3DSurface9*, void>)backBufferCallback,
            Area = (delegate* unmanaged<int, int, int, int, void>)drawingAreaCallback
        };
        var p = (MFVideoURLSession*)NativeMemory.Alloc((nuint)sizeof(MFVideoURLSession));
        lock (s_sessions) { p->_h = ++s_next; s_sessions[p->_h] = s; }
        if (url != null && Media.TryGetValue(url, out var media))
        {
            s.Duration = media.Duration;
            s.Surface = (IDirect3DSurface9*)NativeMemory.AllocZeroed((nuint)sizeof(IDirect3DSurface9));
            *s.Surface = new IDirect3DSurface9 { _refs = 1, Width = (uint)media.Width, Height = (uint)media.Height };
            if (s.Area != null) s.Area(0, 0, media.Width, media.Height);
            if (s.BackBuffer != null) s.BackBuffer(s.Surface);
            s.Set(VideoURLStatus.Loaded);
        }
        else
            s.Set(VideoURLStatus.Error);
        return p;
    }

    private Session S { get { lock (s_sessions) return s_sessions[_h]; } }
    private bool Open => S.State != VideoURLStatus.Error && S.State != VideoURLStatus.Closed;

    public void Play() { if (Open && S.State != VideoURLStatus.Started) { if (S.State == VideoURLStatus.Complete) S.Position = 0; S.Set(VideoURLStatus.Started); } }
    public void Pause() { if (S.State == VideoURLStatus.Started) S.Set(VideoURLStatus.Pause); }
    public void Stop() { if (Open) { S.Set(VideoURLStatus.Stopped); S.Position = 0; } }
    /// <summary>The session holds one entry: skipping forward ends it, skipping back starts it again.</summary>
    public void Skip(int entries)
    {
        if (!Open) return;
        if (entries > 0) { S.Position = S.Duration; S.Set(VideoURLStatus.Complete); }
        else Seek(0, false);
    }
    public void Seek(long position, bool scrub)
    {
        if (!Open) return;
        var s = S;
        s.Now();
        s.Position = Math.Min(s.Duration, Math.Max(0, position));
        if (s.State == VideoURLStatus.Started) s.StartedAt = s.Clock.Elapsed.Ticks;
        else if (s.State == VideoURLStatus.Complete && s.Position < s.Duration) s.Set(VideoURLStatus.Pause);
    }
    public void SetPlaybackRate(float rate)
    {
        var s = S;
        if (s.State == VideoURLStatus.Started) { s.Position = s.Now(); s.StartedAt = s.Clock.Elapsed.Ticks; }
        s.Rate = rate;
    }
    public long GetPosition() => S.Now();
    public long GetDuration() => S.Duration;

    /// <summary>The scalar deleting destructor: closes the session and frees it.</summary>
    public void Delete(uint flags)
    {
        Session s;
        lock (s_sessions) { s = s_sessions[_h]; s_sessions.Remove(_h); }
        s.Status = null;
        if (s.Surface != null) NativeMemory.Free(s.Surface);
        if ((flags & 1) != 0) fixed (MFVideoURLSession* p = &this) NativeMemory.Free(p);
    }
}
