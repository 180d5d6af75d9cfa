/*
 * Registering a searcher adds it to the search service and adds an extended content item to the
 * command-line settings, keyed by the searcher's key and labelled with its name. Unregistering
 * removes both again, in reverse order.
 */
namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    public static class VerticalContentSearcherRegister
    {
        /// <summary>
        /// 当外部开发者想给命令行自动完成的内容分类增加一个分类或者改变某个内容分类的结果时，
        /// 可以使用本方法上添加一个自己的ICmdLineSearcher，新添加的Searcher会自动显示在BroadComboBox的下拉列表中
        /// 当用户在下拉列表选择到该类型的结果，就会执行这个Searcher，获得该类型的内容查找结果
        /// 如果搜索结果为空，会显示该类型的根目录；如果搜索到结果，就会将搜索到的内容显示在BroadComboBox中
        /// </summary>
        public static void RegisterVerticalContentSearcher(ICmdLineSearcher searcher)
        {
            VerticalContentSearcherService.Instance.AddVerticalSearcher(searcher);
            CommandLineSettings.ContentItem.AddExtendedItem(searcher.GetSearcherKey(), searcher.GetSearcherName());
        }

        /// <summary>
        /// 将本方法一个ICmdLineSeraher移除出来，这样就不会在BroadComboBox　中展现这一类的结果了
        /// </summary>
        public static void UnRegisterVerticalContentSearcher(ICmdLineSearcher searcher)
        {
            // Removal here goes only by key, so the searcher must return the same key it returned
            // when it was registered.
            CommandLineSettings.ContentItem.RemoveExtendedItem(searcher.GetSearcherKey());
            VerticalContentSearcherService.Instance.RemoveVerticalSearcher(searcher);
        }
    }
}
