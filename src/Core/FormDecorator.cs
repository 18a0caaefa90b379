using Kingdee.BOS.Core.Metadata.FormElement;

namespace Kingdee.BOS.MultiLang.Core
{
    /// <summary>
    /// 单据装饰器
    /// </summary>
    public abstract class FormDecorator
    {
        /// <summary>
        /// 装饰器根据不同的业务对象ID将过程中的form传送到具体的业务处理类
        /// </summary>
        public abstract void Decorate(Form form);
    }
}
