/*
 * Loads a keyframed motion from two binary files, path + ".motbase" and path + ".motpart", and
 * serves it through indexed getters. Each file starts with a 2-byte header that is read and
 * skipped. A run of records follows: a kind byte, one or two index bytes, then a value whose width
 * depends on the kind. The run stops at the cEnd kind or at the loop bound from getSize(). Base
 * records fill per-key timing; part records fill a part-by-key grid of PartData. Lists grow on
 * demand, so records may arrive in any index order, and skipped indices stay as freshly
 * constructed entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelbeFen.Doll.Motion
{
	public class MotionData
	{
		/// <summary>
		/// Indexed by key; its Count, the highest key index seen in .motbase plus one, is what
		/// getKeyLength reports.
		/// </summary>
		private System.Collections.Generic.List<BaseData> mBaseData = new System.Collections.Generic.List<BaseData>();
		/// <summary>
		/// Indexed [part][key]. Each part's key list grows separately, so parts can hold different
		/// key counts, and none has to match mBaseData.
		/// </summary>
		private System.Collections.Generic.List<System.Collections.Generic.List<PartData>> mPartsData = new System.Collections.Generic.List<System.Collections.Generic.List<PartData>>();
		private string mPath;
		private string mName;
		#region 外部参照用enum
		/// <summary>
		/// Tag values of .motbase records; a kind byte of 0xff ends the file.
		/// </summary>
		enum BaseKind
		{
			cStep = 0,	///< キーのステップフレーム数
			cSkip = 1,	///< キーを飛ばす数
			/* 他にもデータあり */
			cEnd = 0xff,
		}
		/// <summary>
		/// Tag values of .motpart records; each case in load must read exactly the byte width the
		/// file uses for that kind.
		/// </summary>
		enum PartKind
		{
			cPosx = 0,				///< パーツ座標X
			cPosy = 1,				///< パーツ座標Y
			cAngle = 2,				///< パーツ回転角度
			cOrder = 3,				///< パーツ表示順
			cScaleX1 = 4,			///< パーツX拡大率１
			cScaleY1 = 5,			///< パーツY拡大率１
			cScaleX2 = 6,			///< パーツX拡大率２
			cScaleY2 = 7,			///< パーツY拡大率２
			cScaleX3 = 8,			///< パーツX拡大率３
			cScaleY3 = 9,			///< パーツY拡大率３
			cScaleX4 = 10,			///< パーツX拡大率４
			cScaleY4 = 11,			///< パーツY拡大率４
			cScaleAccuracy = 12,	///< 拡大縮小率計算精密モード
			cAnimInd = 13,			///< パーツ画像アニメインデックス
			cAnimSpd = 14,			///< パーツ画像アニメスピード
			cBlur = 15,				///< パーツ残像
			cIsRagDoll = 16,		///< ラグドールフラグ
			cRagDollAngMin = 17,	///< ラグドール最小角度
			cRagDollAngMax = 18,	///< ラグドール最大角度
			cRagDollDump = 19,		///< ラグドール移動ダンピング
			cRagDollFric = 20,		///< ラグドール摩擦
			cRagDollNormal = 21,	///< ラグドール法線見る角度
			cRagDollGrav = 22,		///< ラグドール重力
            cRagDollAngMinHard = 23,///< ラグドールハード制限最小角度
            cRagDollAngMaxHard = 24,///< ラグドールハード制限最大角度
            cRagDollLen = 25,		///< ラグドール制限長さ
            cIsApplyTemplate = 26,	///< テンプレートを参照するか
			/* 他にもデータあり */
			cEnd = 0xff,
		}
		#endregion

		//--------------------------------
		public void load(string path)
		{
			mPath = path;
			// Directory and extension are stripped, e.g. "motion/walk" gives "walk".
			mName = System.IO.Path.GetFileNameWithoutExtension(path);

            MelbeFen.Basis.BinaryData dat = new MelbeFen.Basis.BinaryData(path + ".motbase");

			// 容量を把握
			dat.readUnSigned2byte();// capacity
			
            int loopmax = dat.getSize();
            for (int i = 0; i < loopmax; i++)
			{
				BaseKind kind = (BaseKind)dat.readUnSigned1byte();

				if (kind == BaseKind.cEnd)
				{
					break;
				}

				int arrayIndex = dat.readUnSigned1byte();

				// Pads with empty entries up to the index: with an empty list and arrayIndex 3,
				// four entries are added and index 3 is filled. The index is one unsigned byte, so
				// there are at most 256 keys.
				while (arrayIndex + 1 > mBaseData.Count)
				{
					mBaseData.Add(new BaseData());
				}

				BaseData target = mBaseData[arrayIndex];

				switch (kind)
                {
					case BaseKind.cStep:
						// Step is an unsigned 2-byte value (0 to 65535); Skip is a single unsigned
						// byte.
						target.Step = dat.readUnSigned2byte();
					break;

					case BaseKind.cSkip:
						target.Skip = dat.readUnSigned1byte();
					break;
				}
			}
            MelbeFen.Basis.BinaryData partData = new MelbeFen.Basis.BinaryData(path + ".motpart");

			// 容量を把握
			partData.readUnSigned2byte();// capacity
			
			int count = partData.getSize();
            for (int i = 0; i < count; i++)
			{
				PartKind kind = (PartKind)partData.readUnSigned1byte();

				if(kind == PartKind.cEnd){
					break;
				}

				int partsIndex = partData.readUnSigned1byte();

				// Same on-demand growth as the base list, first over parts, then over that part's
				// keys.
				while (partsIndex + 1 > mPartsData.Count)
				{
					mPartsData.Add(new List<PartData>());
				}

				int arrayIndex = partData.readUnSigned1byte();

				while (arrayIndex + 1 > mPartsData[partsIndex].Count)
				{
					mPartsData[partsIndex].Add(new PartData());
				}

				PartData target = mPartsData[partsIndex][arrayIndex];

				switch (kind)
				{
					case PartKind.cPosx:
						// Positions, angle and order are signed 2-byte values, so -32768 to 32767,
						// stored without scaling.
						target.Offset.x = (float)partData.readSigned2byte();
					break;

					case PartKind.cPosy:
						target.Offset.y = (float)partData.readSigned2byte();
					break;

					case PartKind.cAngle:
						target.Angle = (float)partData.readSigned2byte();
					break;

					case PartKind.cOrder:
						target.Order = partData.readSigned2byte();
					break;

					case PartKind.cScaleX1:
						// Scales are stored as percentages: a raw 150 becomes 1.5, and a raw -100
						// becomes -1.0.
						target.ScaleLT.x = partData.readSigned2byte() / 100.0f;
					break;

					case PartKind.cScaleY1:
						target.ScaleLT.y = partData.readSigned2byte() / 100.0f;
					break;

					case PartKind.cScaleX2:
						target.ScaleRT.x = partData.readSigned2byte() / 100.0f;
					break;

					case PartKind.cScaleY2:
						target.ScaleRT.y = partData.readSigned2byte() / 100.0f;
					break;

					case PartKind.cScaleX3:
						target.ScaleLB.x = partData.readSigned2byte() / 100.0f;
					break;

					case PartKind.cScaleY3:
						target.ScaleLB.y = partData.readSigned2byte() / 100.0f;
					break;

					case PartKind.cScaleX4:
						target.ScaleRB.x = partData.readSigned2byte() / 100.0f;
					break;

					case PartKind.cScaleY4:
						target.ScaleRB.y = partData.readSigned2byte() / 100.0f;
					break;

					// Kinds that are not kept still have their value read at its exact width, so
					// the next kind byte is read from the right position.
					case PartKind.cScaleAccuracy:
						/*bool*/partData.readSigned1byte();
					break;

					case PartKind.cAnimInd:
						target.Index = partData.readSigned1byte();
					break;

					case PartKind.cAnimSpd:
						/*int*/partData.readSigned1byte();
					break;

					case PartKind.cBlur:
						/*int*/partData.readUnSigned1byte();
					break;

					case PartKind.cIsRagDoll:
						// Any nonzero byte counts as true.
						target.IsRagDoll = (partData.readUnSigned1byte() != 0) ? true : false;
					break;

					case PartKind.cRagDollAngMin:
						/*float*/partData.readSigned2byte();
					break;

					case PartKind.cRagDollAngMax:
						/*float*/partData.readSigned2byte();
					break;

					case PartKind.cRagDollAngMinHard:
						/*float*/partData.readSigned2byte();
					break;

					case PartKind.cRagDollAngMaxHard:
						/*float*/partData.readSigned2byte();
					break;

					case PartKind.cRagDollDump:
					{
						float dumping = partData.readUnSigned1byte() / 100.0f;
					}
					break;

					case PartKind.cRagDollFric:
					{
						float friction = partData.readUnSigned1byte() / 100.0f;
					}
					break;

					case PartKind.cRagDollNormal:
						/*float*/partData.readSigned2byte();
					break;

					case PartKind.cRagDollGrav:
					{
						float gravity = partData.readUnSigned2byte() / 100.0f;
					}
					break;

					case PartKind.cRagDollLen:
						/*float*/partData.readUnSigned2byte();
					break;

					case PartKind.cIsApplyTemplate:
						target.IsApplyTemplate = (partData.readUnSigned1byte() != 0) ? true : false;
					break;
				}
			}
		}

		//--------------------------------
		// キーへのデータの転送
		//data:転送元データ
		public void applyTemplate(int part, int key, MotionData data)
		{
			// Grows the grid the same way load does, so the target slot exists even beyond the
			// data loaded so far.
			while (part + 1 > mPartsData.Count)
			{
				mPartsData.Add(new List<PartData>());
			}

			while (key + 1 > mPartsData[part].Count)
			{
				mPartsData[part].Add(new PartData());
			}

			PartData target = mPartsData[part][key];

			// All values come from key 0 of the same part index in data, whatever key is being
			// filled; data must already have that part with at least one key, or its getters
			// throw.
			target.Offset = data.getOffset(part, 0);
			target.Order = data.getOrder(part, 0);
			target.Index = data.getIndex(part, 0);
			target.ScaleLT = data.getScaleLT(part, 0);
			target.ScaleRT = data.getScaleRT(part, 0);
			target.ScaleLB = data.getScaleLB(part, 0);
			target.ScaleRB = data.getScaleRB(part, 0);

			target.IsRagDoll = data.IsRagDoll(part, 0);
			target.IsApplyTemplate = data.IsApplyTemplate(part, 0);
		}

        public string getPath() { return mPath; }
        public string getName() { return mName; }

        /// <summary>
        /// Counts parts as the highest part index seen plus one, including any padded parts that
        /// got no records.
        /// </summary>
        public int getPartsNum() { return mPartsData.Count; }

        public int getKeyLength() { return mBaseData.Count; }

        /// <summary>
        /// These getters index the lists directly, so a key or part outside the loaded range throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public int getStep(int key) { return mBaseData[key].Step; }
        public int getSkip(int key) { return mBaseData[key].Skip; }

        public float getAngle(int part, int key) { return mPartsData[part][key].Angle; }
        public Vector2 getOffset(int part, int key) { return mPartsData[part][key].Offset; }
        public int getOrder(int part, int key) { return mPartsData[part][key].Order; }
        public int getIndex(int part, int key) { return mPartsData[part][key].Index; }
        public Vector2 getScaleLT(int part, int key) { return mPartsData[part][key].ScaleLT; }
        public Vector2 getScaleRT(int part, int key) { return mPartsData[part][key].ScaleRT; }
        public Vector2 getScaleLB(int part, int key) { return mPartsData[part][key].ScaleLB; }
        public Vector2 getScaleRB(int part, int key) { return mPartsData[part][key].ScaleRB; }

        // ラグドールが使われているか
        public bool IsRagDoll(int part, int key) { return mPartsData[part][key].IsRagDoll; }

        public bool IsApplyTemplate(int part, int key) { return mPartsData[part][key].IsApplyTemplate; }
    };
}
