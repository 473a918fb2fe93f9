using System.Linq;
using KeyInterpreter;

namespace WindowsFormsApplication1
{
    /* かな登録 */
    public class RegisterKana : RegisterBase
    {
        /* mtype のキー表が必要とするかなを一覧にする */
        protected override void MakeCharactersList()
        {
            // KanaElements is a const, so it is ready when the base constructor calls this method.
            Characters = KeyManager.KanaElements.Select(c => c.ToString()).ToList();
        }
    }
}
