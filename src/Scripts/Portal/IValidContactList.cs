using System;
using System.Collections.Generic;
using DALRARA.SwitchBlade.Util.Promise;

public interface IValidContactList<T>
{
	event Action<T, IPromise> OnNewContact;
	void ListValidContacts(ICollection<T> toPopulate);
}
