/*
 * Base for objects that belong to a function or procedure. It places them in the runnable's schema
 * and keeps the runnable itself.
 */
namespace DbStudio.Data
{
	internal abstract class RunnableChild : SchemaChild, IRunnableChild
	{
		public RunnableChild(string name, IRunnable runnable) : base(name, runnable.Schema)
		{
			this.Runnable = runnable;
		}

		public RunnableChild(uint oid, string name, IRunnable runnable) : base(oid, name, runnable.Schema)
		{
			this.Runnable = runnable;
		}

		public IRunnable Runnable { get; set; }
	}
}
