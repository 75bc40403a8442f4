using UnityEngine;
using Zenrilin.Model;

/// <summary>
/// One entry of the mailbox (PostBox): the mail's name, description, amount (money, else baits)
/// and the days and hours left.
/// </summary>
public class PostBoxMail : MonoBehaviour
{
	public UILabel nameLabel;
	public UILabel descriptionLabel;
	public UILabel amountLabel;
	public UILabel leftTimeLabel;

	public MailboxItem item;

	public void SetMail(MailboxItem mail)
	{
		item = mail;
		nameLabel.text = mail.name;
		descriptionLabel.text = mail.description;
		amountLabel.text = (mail.moneyAmount > 0 ? mail.moneyAmount : mail.baitCount).ToString("N0");
		leftTimeLabel.text = string.Format("{0}{1} {2}{3}", mail.day, Localization.Localize("FRD_TIME_DAY"), mail.hour, Localization.Localize("FRD_TIME_HOUR"));
	}
}
