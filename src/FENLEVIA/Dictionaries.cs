using FENLEVIA;
using System;
using System.Collections.Generic;

namespace FENLEVIA
{
    #region Dictionary
    // 씬
    [Serializable]
    public class SceneDictionary : SerializableDictionary<SceneType,  FENLEVIA.Base.SceneBase> { }
    // 팝업
    [Serializable]
    public class PopupDictionary : SerializableDictionary<PopupType,  FENLEVIA.Base.PopupBase> { }
    #endregion
}
