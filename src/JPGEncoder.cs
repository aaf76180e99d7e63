using UnityEngine;
using System;

/// <summary>
/// Baseline JFIF encoder (ITU-T T.81, sequential DCT, Huffman coding, 4:4:4 sampling).
/// Takes the pixels in the engine's GetPixels order (bottom row first) and writes an upright
/// JPEG into a ByteArray. Usage: new JPGEncoder(pixels, w, h, quality); doEncoding(); GetBytes().
/// </summary>
public class JPGEncoder {

	// Natural (row-major) index of the k-th coefficient in zig-zag order (T.81 figure A.6).
	private static readonly int[] ZigZag = {
		 0,  1,  8, 16,  9,  2,  3, 10,
		17, 24, 32, 25, 18, 11,  4,  5,
		12, 19, 26, 33, 40, 48, 41, 34,
		27, 20, 13,  6,  7, 14, 21, 28,
		35, 42, 49, 56, 57, 50, 43, 36,
		29, 22, 15, 23, 30, 37, 44, 51,
		58, 59, 52, 45, 38, 31, 39, 46,
		53, 60, 61, 54, 47, 55, 62, 63
	};

	// Annex K.1, tables K.1 (luminance) and K.2 (chrominance), natural order.
	private static readonly int[] StdLuminanceQT = {
		16, 11, 10, 16,  24,  40,  51,  61,
		12, 12, 14, 19,  26,  58,  60,  55,
		14, 13, 16, 24,  40,  57,  69,  56,
		14, 17, 22, 29,  51,  87,  80,  62,
		18, 22, 37, 56,  68, 109, 103,  77,
		24, 35, 55, 64,  81, 104, 113,  92,
		49, 64, 78, 87, 103, 121, 120, 101,
		72, 92, 95, 98, 112, 100, 103,  99
	};
	private static readonly int[] StdChrominanceQT = {
		17, 18, 24, 47, 99, 99, 99, 99,
		18, 21, 26, 66, 99, 99, 99, 99,
		24, 26, 56, 99, 99, 99, 99, 99,
		47, 66, 99, 99, 99, 99, 99, 99,
		99, 99, 99, 99, 99, 99, 99, 99,
		99, 99, 99, 99, 99, 99, 99, 99,
		99, 99, 99, 99, 99, 99, 99, 99,
		99, 99, 99, 99, 99, 99, 99, 99
	};

	// Annex K.3: number of codes of each length 1..16 (BITS) and the symbols (HUFFVAL).
	private static readonly byte[] DCLuminanceBits = { 0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0 };
	private static readonly byte[] DCLuminanceVals = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
	private static readonly byte[] DCChrominanceBits = { 0, 3, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0 };
	private static readonly byte[] DCChrominanceVals = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };

	private static readonly byte[] ACLuminanceBits = { 0, 2, 1, 3, 3, 2, 4, 3, 5, 5, 4, 4, 0, 0, 1, 0x7d };
	private static readonly byte[] ACLuminanceVals = {
		0x01, 0x02, 0x03, 0x00, 0x04, 0x11, 0x05, 0x12, 0x21, 0x31, 0x41, 0x06, 0x13, 0x51, 0x61, 0x07,
		0x22, 0x71, 0x14, 0x32, 0x81, 0x91, 0xa1, 0x08, 0x23, 0x42, 0xb1, 0xc1, 0x15, 0x52, 0xd1, 0xf0,
		0x24, 0x33, 0x62, 0x72, 0x82, 0x09, 0x0a, 0x16, 0x17, 0x18, 0x19, 0x1a, 0x25, 0x26, 0x27, 0x28,
		0x29, 0x2a, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49,
		0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69,
		0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x83, 0x84, 0x85, 0x86, 0x87, 0x88, 0x89,
		0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5, 0xa6, 0xa7,
		0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3, 0xc4, 0xc5,
		0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda, 0xe1, 0xe2,
		0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf1, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8,
		0xf9, 0xfa
	};
	private static readonly byte[] ACChrominanceBits = { 0, 2, 1, 2, 4, 4, 3, 4, 7, 5, 4, 4, 0, 1, 2, 0x77 };
	private static readonly byte[] ACChrominanceVals = {
		0x00, 0x01, 0x02, 0x03, 0x11, 0x04, 0x05, 0x21, 0x31, 0x06, 0x12, 0x41, 0x51, 0x07, 0x61, 0x71,
		0x13, 0x22, 0x32, 0x81, 0x08, 0x14, 0x42, 0x91, 0xa1, 0xb1, 0xc1, 0x09, 0x23, 0x33, 0x52, 0xf0,
		0x15, 0x62, 0x72, 0xd1, 0x0a, 0x16, 0x24, 0x34, 0xe1, 0x25, 0xf1, 0x17, 0x18, 0x19, 0x1a, 0x26,
		0x27, 0x28, 0x29, 0x2a, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48,
		0x49, 0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68,
		0x69, 0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x82, 0x83, 0x84, 0x85, 0x86, 0x87,
		0x88, 0x89, 0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5,
		0xa6, 0xa7, 0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3,
		0xc4, 0xc5, 0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda,
		0xe2, 0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8,
		0xf9, 0xfa
	};

	// cosTable[u * 8 + x] = C(u)/2 * cos((2x + 1) u pi / 16), with C(0) = 1/sqrt(2), else 1.
	private static readonly double[] cosTable = BuildCosTable();

	private Color[] pixels;
	private int width, height;
	private int quality;

	private int[] lumQT = new int[64];	// natural order, already scaled by quality
	private int[] chrQT = new int[64];

	private BitString[] dcLumHT, acLumHT, dcChrHT, acChrHT;	// indexed by symbol

	private ByteArray byteout = new ByteArray();
	private int bitBuffer;	// bits waiting to form a byte
	private int bitCount;	// how many bits are in bitBuffer

	public JPGEncoder(Color[] pixels, int width, int height, float quality) {
		this.pixels = pixels;
		this.width = width;
		this.height = height;
		this.quality = ClampInt((int)Math.Round(quality), 1, 100);

		InitQuantTables();
		dcLumHT = BuildHuffmanTable(DCLuminanceBits, DCLuminanceVals);
		acLumHT = BuildHuffmanTable(ACLuminanceBits, ACLuminanceVals);
		dcChrHT = BuildHuffmanTable(DCChrominanceBits, DCChrominanceVals);
		acChrHT = BuildHuffmanTable(ACChrominanceBits, ACChrominanceVals);
	}

	/// <summary>Encodes the whole picture; the result is then available through GetBytes().</summary>
	public void doEncoding() {
		byteout = new ByteArray();
		bitBuffer = 0;
		bitCount = 0;

		WriteWord(0xFFD8);	// SOI
		WriteAPP0();
		WriteDQT();
		WriteSOF0();
		WriteDHT();
		WriteSOS();

		double[] yBlock = new double[64], cbBlock = new double[64], crBlock = new double[64];
		int prevDCY = 0, prevDCCb = 0, prevDCCr = 0;

		// MCUs from the top of the image downwards; with 4:4:4 one MCU = one Y, one Cb, one Cr block.
		for (int by = 0; by < height; by += 8) {
			for (int bx = 0; bx < width; bx += 8) {
				LoadBlock(bx, by, yBlock, cbBlock, crBlock);
				prevDCY = EncodeBlock(yBlock, lumQT, prevDCY, dcLumHT, acLumHT);
				prevDCCb = EncodeBlock(cbBlock, chrQT, prevDCCb, dcChrHT, acChrHT);
				prevDCCr = EncodeBlock(crBlock, chrQT, prevDCCr, dcChrHT, acChrHT);
			}
		}

		// Pad the last byte with 1 bits (T.81 F.1.2.3).
		if (bitCount > 0) {
			BitString fill = new BitString();
			fill.len = 8 - bitCount;
			fill.val = (1 << fill.len) - 1;
			WriteBits(fill);
		}

		WriteWord(0xFFD9);	// EOI
	}

	public byte[] GetBytes() {
		return byteout.GetAllBytes();
	}

	// ---------------------------------------------------------------- tables

	private static int ClampInt(int v, int min, int max) {
		return v < min ? min : (v > max ? max : v);
	}

	private void InitQuantTables() {
		// IJG scaling: below 50 the tables grow, above 50 they shrink; 50 = tables as printed.
		int scale = quality < 50 ? 5000 / quality : 200 - quality * 2;
		for (int i = 0; i < 64; i++) {
			lumQT[i] = ClampInt((StdLuminanceQT[i] * scale + 50) / 100, 1, 255);
			chrQT[i] = ClampInt((StdChrominanceQT[i] * scale + 50) / 100, 1, 255);
		}
	}

	// Canonical Huffman codes from BITS/HUFFVAL (T.81 annex C), stored per symbol.
	private static BitString[] BuildHuffmanTable(byte[] bits, byte[] vals) {
		BitString[] table = new BitString[256];
		int code = 0, k = 0;
		for (int len = 1; len <= 16; len++) {
			for (int i = 0; i < bits[len - 1]; i++) {
				BitString bs = new BitString();
				bs.val = code;
				bs.len = len;
				table[vals[k++]] = bs;
				code++;
			}
			code <<= 1;
		}
		return table;
	}

	private static double[] BuildCosTable() {
		double[] t = new double[64];
		for (int u = 0; u < 8; u++) {
			double cu = (u == 0) ? Math.Sqrt(0.5) : 1.0;
			for (int x = 0; x < 8; x++)
				t[u * 8 + x] = 0.5 * cu * Math.Cos((2 * x + 1) * u * Math.PI / 16.0);
		}
		return t;
	}

	// ---------------------------------------------------------------- markers

	private void WriteByte(int value) {
		byteout.writeByte((byte)value);
	}

	private void WriteWord(int value) {
		WriteByte((value >> 8) & 0xFF);
		WriteByte(value & 0xFF);
	}

	private void WriteAPP0() {
		WriteWord(0xFFE0);
		WriteWord(16);	// length
		WriteByte('J'); WriteByte('F'); WriteByte('I'); WriteByte('F'); WriteByte(0);
		WriteByte(1); WriteByte(1);	// version 1.01
		WriteByte(0);	// no density units, aspect ratio only
		WriteWord(1); WriteWord(1);	// X and Y density
		WriteByte(0); WriteByte(0);	// no thumbnail
	}

	private void WriteDQT() {
		WriteWord(0xFFDB);
		WriteWord(2 + 2 * 65);
		WriteByte(0);	// 8-bit precision, table 0 (luminance)
		for (int k = 0; k < 64; k++) WriteByte(lumQT[ZigZag[k]]);
		WriteByte(1);	// table 1 (chrominance)
		for (int k = 0; k < 64; k++) WriteByte(chrQT[ZigZag[k]]);
	}

	private void WriteSOF0() {
		WriteWord(0xFFC0);
		WriteWord(8 + 3 * 3);
		WriteByte(8);	// sample precision
		WriteWord(height);
		WriteWord(width);
		WriteByte(3);	// components: id, sampling (1x1), quantisation table
		WriteByte(1); WriteByte(0x11); WriteByte(0);
		WriteByte(2); WriteByte(0x11); WriteByte(1);
		WriteByte(3); WriteByte(0x11); WriteByte(1);
	}

	private void WriteDHT() {
		WriteWord(0xFFC4);
		WriteWord(2 + 4 * 17 + DCLuminanceVals.Length + ACLuminanceVals.Length
			+ DCChrominanceVals.Length + ACChrominanceVals.Length);
		WriteHuffmanTable(0x00, DCLuminanceBits, DCLuminanceVals);
		WriteHuffmanTable(0x10, ACLuminanceBits, ACLuminanceVals);
		WriteHuffmanTable(0x01, DCChrominanceBits, DCChrominanceVals);
		WriteHuffmanTable(0x11, ACChrominanceBits, ACChrominanceVals);
	}

	private void WriteHuffmanTable(int classAndId, byte[] bits, byte[] vals) {
		WriteByte(classAndId);
		for (int i = 0; i < 16; i++) WriteByte(bits[i]);
		for (int i = 0; i < vals.Length; i++) WriteByte(vals[i]);
	}

	private void WriteSOS() {
		WriteWord(0xFFDA);
		WriteWord(6 + 2 * 3);
		WriteByte(3);
		WriteByte(1); WriteByte(0x00);	// Y: DC table 0, AC table 0
		WriteByte(2); WriteByte(0x11);	// Cb: DC table 1, AC table 1
		WriteByte(3); WriteByte(0x11);	// Cr
		WriteByte(0);	// Ss
		WriteByte(63);	// Se
		WriteByte(0);	// Ah/Al
	}

	// ---------------------------------------------------------------- entropy coding

	// Appends the code MSB first; every 0xFF byte of entropy-coded data is followed by a 0x00.
	private void WriteBits(BitString bs) {
		for (int i = bs.len - 1; i >= 0; i--) {
			bitBuffer = (bitBuffer << 1) | ((bs.val >> i) & 1);
			bitCount++;
			if (bitCount == 8) {
				WriteByte(bitBuffer);
				if (bitBuffer == 0xFF) WriteByte(0);
				bitBuffer = 0;
				bitCount = 0;
			}
		}
	}

	// Magnitude category (SSSS) and its additional bits (T.81 F.1.2.1 / F.1.2.2).
	private static BitString ValueBits(int value) {
		int magnitude = value < 0 ? -value : value;
		BitString bs = new BitString();
		while (magnitude > 0) { bs.len++; magnitude >>= 1; }
		bs.val = value < 0 ? value + (1 << bs.len) - 1 : value;
		return bs;
	}

	// DCT, quantisation and Huffman coding of one 8x8 block; returns its DC for the next block.
	private int EncodeBlock(double[] block, int[] qt, int prevDC, BitString[] dcHT, BitString[] acHT) {
		int[] coef = new int[64];	// zig-zag order
		double[] dct = ForwardDCT(block);
		for (int k = 0; k < 64; k++) {
			int n = ZigZag[k];
			coef[k] = (int)Math.Round(dct[n] / qt[n]);
		}

		// DC: difference to the previous block of the same component.
		BitString diff = ValueBits(coef[0] - prevDC);
		WriteBits(dcHT[diff.len]);
		if (diff.len > 0) WriteBits(diff);

		// AC: (run of zeros, category) symbols; ZRL (0xF0) for 16 zeros, EOB (0x00) at the end.
		int lastNonZero = 63;
		while (lastNonZero > 0 && coef[lastNonZero] == 0) lastNonZero--;
		int run = 0;
		for (int k = 1; k <= lastNonZero; k++) {
			if (coef[k] == 0) { run++; continue; }
			while (run >= 16) {
				WriteBits(acHT[0xF0]);
				run -= 16;
			}
			BitString ac = ValueBits(coef[k]);
			WriteBits(acHT[(run << 4) | ac.len]);
			WriteBits(ac);
			run = 0;
		}
		if (lastNonZero < 63) WriteBits(acHT[0x00]);

		return coef[0];
	}

	// Separable 2-D DCT-II: F(v,u) = sum_y sum_x c(v,y) c(u,x) f(y,x); index = row * 8 + column.
	private static double[] ForwardDCT(double[] f) {
		double[] tmp = new double[64];
		double[] result = new double[64];
		for (int y = 0; y < 8; y++) {
			for (int u = 0; u < 8; u++) {
				double s = 0;
				for (int x = 0; x < 8; x++) s += cosTable[u * 8 + x] * f[y * 8 + x];
				tmp[y * 8 + u] = s;
			}
		}
		for (int u = 0; u < 8; u++) {
			for (int v = 0; v < 8; v++) {
				double s = 0;
				for (int y = 0; y < 8; y++) s += cosTable[v * 8 + y] * tmp[y * 8 + u];
				result[v * 8 + u] = s;
			}
		}
		return result;
	}

	// ---------------------------------------------------------------- colour

	private static double To255(float c) {
		double v = c * 255.0;
		if (!(v > 0)) return 0;	// also catches NaN
		return v > 255 ? 255 : v;
	}

	// Reads the 8x8 block whose top-left corner is (bx, by) in image coordinates (y = 0 at the top),
	// converts RGB to level-shifted YCbCr (JFIF) and repeats the edge pixels past the border.
	private void LoadBlock(int bx, int by, double[] yBlock, double[] cbBlock, double[] crBlock) {
		for (int j = 0; j < 8; j++) {
			int imageRow = Math.Min(by + j, height - 1);
			int arrayRow = height - 1 - imageRow;	// GetPixels starts with the bottom row
			for (int i = 0; i < 8; i++) {
				int column = Math.Min(bx + i, width - 1);
				Color c = pixels[arrayRow * width + column];
				double r = To255(c.r), g = To255(c.g), b = To255(c.b);
				int n = j * 8 + i;
				yBlock[n] = 0.299 * r + 0.587 * g + 0.114 * b - 128.0;
				cbBlock[n] = -0.168736 * r - 0.331264 * g + 0.5 * b;	// +128 centre, -128 level shift
				crBlock[n] = 0.5 * r - 0.418688 * g - 0.081312 * b;
			}
		}
	}
}
