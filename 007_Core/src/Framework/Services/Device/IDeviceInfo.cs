/*
 * Contracts for a device parameter, identified by DspId and Id and carrying a float value, and for
 * an alive check that is started, stopped and timed by Interval.
 */
using System;

namespace Core.Framework.Services.Device
{
    public interface IParameter
    {
        int DspId { get; }
        String Name { get; set; }
        int Id { get; }
        int Type { get; set; }
        int SubType { get; set; }
        float Value { get; set; }
    }

    public interface ISupportAliveCheck
    {
        void StartCheck();
        void StopCheck();

        TimeSpan Interval { get; set; }
    }
}
