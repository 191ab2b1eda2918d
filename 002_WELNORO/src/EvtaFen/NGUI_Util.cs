/*
 * Sets the text of an NGUI UILabel found under a parent object by a child path, and returns that
 * label. Any null argument, a path that finds no child, or a child without a UILabel returns null
 * and changes nothing.
 */
using UnityEngine;

namespace EvtaFen
{
    /// <summary>
    /// NGUI utility.
    /// </summary>
    public class NGUI_Util
    {
        /// <summary>
        ///	ラベルにテキストを設定する
        /// </summary>
        /// <returns>設定したUILabelのインスタンス、失敗した場合はnull</returns>
        /// <param name="obj">ラベルを探す親オブジェクト</param>
        /// <param name="tag">ラベルオブジェクトへのパス</param>
        /// <param name="text">表示テキスト</param>
        public static UILabel SetLabelText(GameObject obj, string tag, string text)
        {
            // 引数のnullチェック
            if (obj == null)
            {
                return null;
            }

            if (tag == null)
            {
                return null;
            }

            if (text == null)
            {
                return null;
            }

            // 子オブジェクトを検索
            Transform t = obj.transform.Find(tag);
            // The path is relative to obj and may be slash-separated, such as pos/txt.
            if (t == null)
            {
                return null;
            }

            UILabel label = t.GetComponent<UILabel>();
            if (label == null)
            {
                return null;
            }

            label.text = text;
            return label;
        }
    }
}
