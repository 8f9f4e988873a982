-- Seed rows for trying the program and for its tests (loaded after db/schema.sql into a fresh database).

-- The signed-in user: SynoTia.exe 1 synotia
INSERT INTO tblIMS_Users (iId, chUserName, chPassword) VALUES (1, 'admin', 'synotia');

INSERT INTO tblIMS_CompanyPerson (iId, bIsCompany, chName, chFamily, chTel, chMobile, chAddress) VALUES
    (1, 0, 'علی', 'رضایی', '021-44556677', '0912-1111111', 'تهران، خیابان آزادی، پلاک ۱۲'),
    (2, 0, 'مریم', 'احمدی', '021-22334455', '0912-2222222', 'تهران، خیابان شریعتی، پلاک ۸'),
    (3, 1, 'شرکت پارس تجارت', '', '021-66778899', '0912-3333333', 'تهران، میدان ونک، برج آرین'),
    (4, 1, 'شرکت نوین صنعت', '', '031-32223344', '0913-4444444', 'اصفهان، خیابان چهارباغ، پلاک ۵'),
    (5, 0, 'حسن', 'کریمی', '051-38889900', '0915-5555555', 'مشهد، بلوار وکیل آباد، پلاک ۲۰'),
    (6, 1, 'فروشگاه ستاره', '', '071-36667788', '0917-6666666', 'شیراز، خیابان زند، پلاک ۳');

-- Requesters 1 and 2, each with the companies and persons allowed for it.
INSERT INTO tblIMS_Quarantine (iPId, iCPId) VALUES (1, 3), (1, 4), (1, 5), (2, 4), (2, 6);

INSERT INTO tblIMS_GroupComponentProduct (iId, chName) VALUES
    (1, 'مانیتور ۲۴ اینچ'), (2, 'صفحه کلید'), (3, 'ماوس'), (4, 'هارد دیسک ۱ ترابایت');

-- The seller company; its logo is a blank placeholder image.
INSERT INTO tblSTORE_DynamicNameLogo (ID, CompanyName, Address, Logo) VALUES
    (1, 'شرکت نورویکس', 'تهران، خیابان ولیعصر، پلاک ۱۰', X'89504e470d0a1a0a0000000d4948445200000040000000400806000000aa6971de0000009249444154789cedd041110000088030fb97d6187bc81270cc3e373a406b800ed01aa003b406e800ad013a406b800ed01aa003b406e800ad013a406b800ed01aa003b406e800ad013a406b800ed01aa003b406e800ad013a406b800ed01aa003b406e800ad013a406b800ed01aa003b406e800ad013a406b800ed01aa003b406e800ad013a406b800ed01aa003b406e800ed0046d0c3b2a5dedfbc0000000049454e44ae426082');
INSERT INTO tblSTORE_DynamicNameLogoDetails (ParentID, Tel) VALUES (1, '021-88880000'), (1, '021-77770000');

INSERT INTO tblSTORE_DynamicComments (ID, Title, Comment) VALUES
    (1, 'مرجوعی', 'کالای فروخته شده تا هفت روز پس گرفته می شود'),
    (2, 'اعتبار', 'اعتبار پیش فاکتور یک هفته است'),
    (3, 'تحویل', 'تحویل کالا در محل فروشگاه');
