namespace e_inkAPP
{
    /// <summary>
    /// MainWindow1文本框的数据上下文
    /// </summary>
    public class MyViewModel
    {
    }
}
