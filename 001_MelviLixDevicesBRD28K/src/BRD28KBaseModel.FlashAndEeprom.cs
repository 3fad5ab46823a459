/*
 * Sends flash, EEPROM, LCD, reboot and preset-validity commands to one BRD28K device identified by
 * ID. Every command except Reboot builds a request with KarbusRequestFactory and passes it to
 * StatusDependentCommandInvokerHelper. It passes a completion handler and an event-args object
 * pre-filled with KARBUS_OK and the call's parameters, then awaits and returns the typed result.
 * Reboot sends its request straight through Connection and returns nothing from the response.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Serialization;

using Caliburn.Micro;

using Core.Framework;
using Core.Framework.Services.Events;

using MelviLix.Protocols.Zalsara;

namespace MelviLix.Devices.BRD28K
{
	/// <summary>
	/// BRD28K ベースモデル
	/// </summary>
	public abstract partial class BRD28KBaseModel : DeviceBase, IHandle<ConnectionResponse>
	{
		/// <summary>
		/// フラッシュブロックを消去する
		/// </summary>
		/// <param name="area">エリア</param>
		/// <returns></returns>
		public async Task<NotNeedToBeProcessEventArgs> FlashEraseArea(int area)
		{
			// The seeded result holds KARBUS_OK and a label naming the area, such as "EraseFlash
			// 3", and NotNeedToBeManaged is the completion handler.
			return await StatusDependentCommandInvokerHelper
			(
				KarbusRequestFactory.FlashEraseArea(ID, area),
				NotNeedToBeManaged,
				new NotNeedToBeProcessEventArgs(KarbusProtocolManager.KARBUS_OK, "EraseFlash " + area)
			);
		}

		/// <summary>
		/// フラッシュブロックへ書き込む
		/// </summary>
		/// <param name="data">データ</param>
		/// <returns></returns>
		public async Task<NotNeedToBeProcessEventArgs> FlashProgramArea(byte[] data)
		{
			// This has the same shape as FlashEraseArea, but the whole data array goes into the
			// request and the label has no area number.
			return await StatusDependentCommandInvokerHelper
			(
				KarbusRequestFactory.FlashProgramArea(ID, data),
				NotNeedToBeManaged,
				new NotNeedToBeProcessEventArgs(KarbusProtocolManager.KARBUS_OK, "ProgramFlash")
			);
		}

		/// <summary>
		/// フラッシュブロックのダンプ
		/// </summary>
		public async Task<ReadDataBlockEventArgs> FlashDump()
		{
			// The seeded result has size 0, address 0 and a one-byte stream, and FlashDumpkHelper
			// handles the reply.
			return await StatusDependentCommandInvokerHelper(
				KarbusRequestFactory.FlashDumpArea(ID),
				FlashDumpkHelper,
				new ReadDataBlockEventArgs(KarbusProtocolManager.KARBUS_OK, 0, 0, new MemoryStream(new byte[1])));
		}

		/// <summary>
		/// デバイス再起動
		/// </summary>
		/// <param name="mode">モード</param>
		/// <returns></returns>
		public async Task Reboot(RebootMode mode = RebootMode.Reboot)
		{
			// The mode enum is sent as its integer value, and the ConnectionResponse is awaited
			// but not inspected.
			await Connection.RequestInvokerAsync<ConnectionRequest, ConnectionResponse>(KarbusRequestFactory.MicroReboot(ID, (int)mode));
		}

		/// <summary>
		/// EEPROMを書き込む
		/// </summary>
		/// <param name="address">アドレス</param>
		/// <param name="data">データ</param>
		/// <returns></returns>
		public Task<ReadDataBlockEventArgs> EEPWriteBlock(ushort address, byte[] data)
		{
			// Size comes from data.Length, so a null array throws here before any request is
			// built.
			return EEPWriteBlock(address, data, data.Length);
		}

		/// <summary>
		/// EEPROMを書き込む
		/// </summary>
		/// <param name="address">アドレス</param>
		/// <param name="data">データ</param>
		/// <param name="size">サイズ</param>
		/// <returns></returns>
		public async Task<ReadDataBlockEventArgs> EEPWriteBlock(ushort address, byte[] data, int size)
		{
			// The seeded result wraps the caller's array in a MemoryStream with the size and
			// address of the block being written.
			return await StatusDependentCommandInvokerHelper(
				KarbusRequestFactory.EEPWriteBlock(ID, address, data, size),
				EEPWriteBlockHelper,
				new ReadDataBlockEventArgs(KarbusProtocolManager.KARBUS_OK, size, address, new MemoryStream(data)));
		}
		/// <summary>
		/// EEPROMを書き込む
		/// </summary>
		/// <param name="address">アドレス</param>
		/// <param name="data">データ</param>
		/// <returns></returns>
		public async Task<ReadDataBlockEventArgs> EEPWriteBlock(ushort address, byte data)
		{
			// A single byte becomes a one-element array written with size 1.
			return await EEPWriteBlock(address, new byte[] { data }, 1);
		}

		/// <summary>
		/// EEPROMを読み込む
		/// </summary>
		/// <param name="address">アドレス</param>
		/// <param name="len">読み込みサイズ</param>
		/// <returns></returns>
		public async Task<ReadDataBlockEventArgs> EEPReadBlock(ushort address, int len)
		{
			// The request carries len cast to byte, so only its low 8 bits are sent (300 becomes
			// 44), while the seeded result keeps the full len.
			return await StatusDependentCommandInvokerHelper(
				KarbusRequestFactory.EepReadBlk(ID, address, (byte)len),
				EEPReadBlockHelper,
				new ReadDataBlockEventArgs(KarbusProtocolManager.KARBUS_OK, len, address, new MemoryStream(new byte[1])));
		}

		/// <summary>
		/// LCD読み込み要求
		/// </summary>
		/// <param name="row">行</param>
		/// <returns></returns>
		public async Task<ReadDataBlockEventArgs> LcdRead(int row)
		{
			// Masking keeps the low 8 bits, so row 258 selects row 2.
			byte rowNo = (byte)(row & 0xFF);
			return await StatusDependentCommandInvokerHelper(
				KarbusRequestFactory.LcdRead(ID, rowNo),
				OnLcdReadCompleted,
				new ReadDataBlockEventArgs(KarbusProtocolManager.KARBUS_OK, 1, rowNo, new MemoryStream(new byte[1])));
		}

		/// <summary>
		/// プリセット正当性設定を実行する
		/// </summary>
		/// <param name="presetid">プリセットID</param>
		/// <param name="validity">正当性</param>
		/// <returns></returns>
		public async Task<PresetValidityCompletedEventArgs> SetPresetValidity(int presetid, int validity)
		{
			// The preset ID and validity go into both the request and the seeded result.
			return await StatusDependentCommandInvokerHelper(
				KarbusRequestFactory.MicroSetPresetValidity(ID, presetid, validity),
				OnSetPresetValidityCompleted,
				new PresetValidityCompletedEventArgs(KarbusProtocolManager.KARBUS_OK, presetid, validity));
		}
	}
}
