/*
 * Supplies a type-descriptor context that carries only the property descriptor given at
 * construction. Container and Instance are always null, GetService throws, and the change
 * notifications do nothing, with OnComponentChanging always allowing the change.
 */
namespace NorleNo.Common.Base {
using System;
using System.ComponentModel;

internal class CyTypeDescriptorContext : ITypeDescriptorContext {
	private CyPropDescriptor m_descriptor;
	#region ITypeDescriptorContext Members

	public IContainer Container {
		get { return null; }
	}

	public object Instance {
		get { return null; }
	}

	public PropertyDescriptor PropertyDescriptor {
		get { return m_descriptor; }
	}

	#endregion

	public CyTypeDescriptorContext(CyPropDescriptor descr) {
		this.m_descriptor = descr;
	}
#region IServiceProvider Members

public object GetService(Type serviceType) {
	throw new Exception("The method or operation is not implemented.");
}

#endregion

#region IComponentChangeService Members

public void OnComponentChanged() {
}

public bool OnComponentChanging() {
	return true;
}

#endregion
}

}
