/*
 * Filter field editor tied to one reflected member. The public Init runs base setup and stores the
 * FieldInfo, and Start then titles the editor with that member's name, so Init must come first.
 */
using System.Reflection;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    public abstract class FilterFieldGroupAbstract<F1, F2> : FilterFieldAbstract<F1, F2> where F2 : FilterMember
    {
        protected FieldInfo member;

        protected new void Start()
        {
            base.Start();
            title.text = member.Name;
        }

        private void Init(Filter filter, F2 f)
        {
            base.Init(filter, f);
        }

        public void Init(Filter filter, F2 f, FieldInfo groupMember)
        {
            Init(filter, f);
            member = groupMember;
        }
    }
}
