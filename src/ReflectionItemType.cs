/// <summary>
/// Eight-value kind tag for reflected items, including combined kinds such as MethodAndCollection
/// and InstanceOrClass.
/// </summary>
public enum ReflectionItemType
{
	NULL,
	INSTANCE,
	CLASS,
	METHOD,
	COLLECTION,
	MethodAndCollection,
	PRIMITIVEINSTANCE,
	InstanceOrClass
}
