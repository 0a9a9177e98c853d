namespace ComSamp {
//	タイマ計測用
internal class QueryPerfCounter {
	/// <summary>
	/// Holds a raw counter reading; elapsed seconds are the difference of two readings divided by
	/// frequency, e.g. 3000000 ticks at 10000000 per second is 0.3 s.
	/// </summary>
	public long				start ;			// カウンタ値保存用
	public long				frequency ;		// 周波数カウンタ
	}


// SW0/1 送受信モード( 4は ｼﾘｱﾙの記録用 )
public enum SENDMODE : int {
	/// <summary>
	/// The numeric values 0 to 4 are the switch settings, so reordering members changes which mode
	/// a switch selects.
	/// </summary>
	WaitMode,		// 0 SW0/Lの場合 送り先と問い合わせてﾀｰﾄﾙ No( 1～31 )が 赤色に
	OneDataMode,	// 1 送り先と問い合わせてﾀｰﾄﾙ No( 1～31 )が黒色が 1回点灯
	OneLoopMode,	// 2 送り先と問い合わせてﾀｰﾄﾙ No( 1～31 )が黒色が 100回点滅
	RepeatMode,		// 3 送り先と問い合わせてﾀｰﾄﾙ No( 1～31 )が赤からｴﾝﾄﾞﾚｽに黒赤黒へ
	LogingMode,		// 4 ｼﾘｱﾙ記録用
	}

// 通信ｽﾃｲﾀｽ
public enum COMSTS : int {
	/// <summary>
	/// Values are explicit so a stored or logged status number maps back to the same state if
	/// members are reordered.
	/// </summary>
	TxWait			= 0x0000,
	RxEnd1Wait		= 0x0001,	// 受信完1
	RxEnd2Wait		= 0x0002,	// 受信完2
	RxStartWait		= 0x0003,	// 受信開始
	RxSlaveAddrWait	= 0x0004,	// ｽﾚｰﾌﾞ局ｱﾄﾞﾚｽ
	RxFunctionWait	= 0x0005,	// ﾌｧﾝｸｼｮﾝｺｰﾄﾞ
	RxBytesWait		= 0x0006,	// 受信したByte数
	RxDataWordWait	= 0x0007,	// 受信したﾃﾞｰﾀ数 ( 16bitの単位 )
	RxDataAddrWait	= 0x0008,	// 受信したﾃﾞｰﾀ開始 ﾜｰﾄﾞｱﾄﾞﾚｽ
	RxDatasWait		= 0x0009,	// 16bitﾃﾞｰﾀ群 通信は Lowが先  C#は Highが先
	RxErrCodeWait	= 0x000A,	// 異常時ｺｰﾄﾞ ( Busy/error )
	RxCRCWait		= 0x000B,	// CRC-16( 上位/下位逆  )
	RxLRCWait		= 0x000C,	// LRC ( 予備 )
	RxCRWait		= 0x000D,	// CR
	RxLFWait		= 0x000E,	// LF
	RxEnd			= 0x000F,	// 受信完
	}


}
