/*
 * Holds a parameter's DSP id and parameter id, which are fixed at construction, plus settable
 * type, subtype, value and name. The two constructors differ only in whether the name starts empty
 * or given. ValueU and SAddres keep their default of 0.
 */
using System;
using Core.Framework.Services.Device;

namespace Core.Framework.Services
{
	public class Parameter : IParameter
	{
		public int DspId { get; private set; }

		public int Id { get; private set; }

		public int Type { get; set; }

		public int SubType { get; set; }

		public float Value { get; set; }

		public string Name { get; set; }

		public uint ValueU { get; set; }

		public ushort SAddres { get; set; }

		public Parameter(int dspid, int paramid)
		{
			DspId = dspid;
			Id = paramid;

			Type = 0;
			SubType = 0;
			// NaN never equals itself, so test this value with Single.IsNaN rather than ==.
			Value = Single.NaN;
			Name = "";
		}

		public Parameter(int dspid, int paramid, string paramName)
		{
			DspId = dspid;
			Id = paramid;
			Type = 0;
			SubType = 0;
			Value = Single.NaN;
			Name = paramName;
		}
	}
}
