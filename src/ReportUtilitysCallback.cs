namespace TouchPanelControls_CS_NET5 {

    /// <summary>
    /// コールバック関数を受け取るデリゲート。
    /// このユーザーコントロールが、受け取るデリゲートのことです。
    /// </summary>
    /// <param name="sender"></param>
    public delegate void ReportObjCallback(object sender);
    /// <summary>
    /// Parameterless counterpart of ReportObjCallback. No sender is passed.
    /// </summary>
    public delegate void ReportVoidCallback();
}
